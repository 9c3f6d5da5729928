namespace Torritix.Obviria.Update
{
    /// <summary>
    /// Whether a user activity started or ended.
    /// </summary>
    public enum UserActivityStatus
    {
        Started,
        Ended
    }
}
