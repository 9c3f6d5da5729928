namespace Torritix.Obviria.Update
{
    /// <summary>
    /// Result of downloading an update.
    /// </summary>
    public enum DownloadResultCode
    {
        UnknownError,
        UserActivityConference,
        UserActivityWindowsUpdate
    }
}
