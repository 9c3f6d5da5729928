namespace Torritix.Obviria.Update
{
    /// <summary>
    /// Payload of the USER_ACTIVITY message sent to the client.
    /// </summary>
    public class UserActivityEventInfo
    {
        public UserActivityStatus ActivityStatus { get; set; }
        public UserActivityType ActivityType { get; set; }
    }
}
