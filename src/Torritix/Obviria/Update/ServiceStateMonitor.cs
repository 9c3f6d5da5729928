using System;

namespace Torritix.Obviria.Update
{
    /// <summary>
    /// Holds the state of the service and hands notifications on to the client side.
    /// </summary>
    public class ServiceStateMonitor
    {
        public enum ServiceStates
        {
            Running,
            ServicePending,
            Stopped
        }

        public enum SSMNotificationTypes
        {
            USER_ACTIVITY
        }

        /// <summary>
        /// Set by the service as it starts and stops.
        /// </summary>
        public ServiceStates CurrentServiceState { get; set; } = ServiceStates.Stopped;

        /// <summary>
        /// Raised with each message for the client; the client channel subscribes to it.
        /// </summary>
        public event EventHandler<string> NotificationSent;

        public void SendNotification(string message)
        {
            NotificationSent?.Invoke(this, message);
        }
    }
}
