namespace Torritix.Obviria.Update
{
    /// <summary>
    /// The apply result codes, extended with the reasons an apply is put off for user activity.
    /// </summary>
    public enum ExtensibleApplyResultCode
    {
        UnknownError = ApplyResultCode.UnknownError,
        UserActivityConference,
        UserActivityWindowsUpdate
    }
}
