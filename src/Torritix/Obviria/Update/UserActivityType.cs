namespace Torritix.Obviria.Update
{
    /// <summary>
    /// The user activity that holds an update back.
    /// </summary>
    public enum UserActivityType
    {
        None,
        Conference,
        WindowsUpdate
    }
}
