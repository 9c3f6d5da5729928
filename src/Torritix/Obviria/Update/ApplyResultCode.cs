namespace Torritix.Obviria.Update
{
    /// <summary>
    /// Result of applying an update.
    /// </summary>
    public enum ApplyResultCode
    {
        UnknownError
    }
}
