using Torritix.Obviria.Configuration;
using Torritix.Obviria.FrameworkCore.Serialization;
using Torritix.Obviria.Logger;
using Torritix.Obviria.Update;
using System;
using System.Timers;
using Torritix.Obviria.UserActivityMonitor.WindowsUpdate;

namespace Torritix.Obviria.UserActivityMonitor
{
    /// <summary>
    /// used to define the user activity in progress eg:Audio call and Windows Update
    /// </summary>
    public class UserActivity
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(UserActivity));
        private static readonly ServiceStateMonitor _monitor = StateMonitorFactory.GetInstance();
        private const int TIMER_INTERVAL = 60000;
        private static System.Timers.Timer _timer;
        private static System.Timers.Timer _serviceTimer;
        public static event EventHandler UserActivityEndedEvent;

        /// <summary>
        /// method to detect user is in user activity like audio call or in windows update  
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsUserActivityInProgress()
        {
            var windowsUpdateMonitor = new WindowsUpdateMonitor();
            // An unknown audio state (null) counts as no call here.
            return (AudioSessionMonitor.IsConferenceCallOn() ?? false) || windowsUpdateMonitor.IsWindowsUpdateRunning();
        }
        /// <summary>
        /// method to detect user is in user activity with type of user activity like audio call or in windows update  
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsUserActivityInProgress(out UserActivityType userActivityType)
        {
            var windowsUpdateMonitor = new WindowsUpdateMonitor();
            userActivityType = UserActivityType.None;
            // The conference check runs first, so if both activities are present the type reported
            // is Conference.
            if (AudioSessionMonitor.IsConferenceCallOn() == true)
            {
                userActivityType = UserActivityType.Conference;
                return true;
            }
            if(windowsUpdateMonitor.IsWindowsUpdateRunning() == true )
            {
                userActivityType = UserActivityType.WindowsUpdate;
                return true;
            }
            return false;
        }

        /// <summary>
        /// method to detect user is in user activity with type of user activity eg: audio call or in windows update, unless a ForceUpdate is requested.
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsUserActivityInProgress(out ExtensibleApplyResultCode extensibleApplyResultCode, bool isForceUpdate = false)
        {
            // A forced update skips both checks and reports no activity, with UnknownError as the
            // placeholder code.
            if (isForceUpdate)
            {
                _Logger.Info("Skipping UserActivity due to a ForceUpdate");
                extensibleApplyResultCode = (ExtensibleApplyResultCode)ApplyResultCode.UnknownError;
                return false;
            }
            var windowsUpdateMonitor = new WindowsUpdateMonitor();            
            if (AudioSessionMonitor.IsConferenceCallOn() == true)
            {
                extensibleApplyResultCode = ExtensibleApplyResultCode.UserActivityConference;
                return true;
            }
            if (windowsUpdateMonitor.IsWindowsUpdateRunning() == true)
            {
                extensibleApplyResultCode = ExtensibleApplyResultCode.UserActivityWindowsUpdate;
                return true;
            }
            // UnknownError here only means no activity was found; the return value is what callers
            // should check.
            extensibleApplyResultCode = (ExtensibleApplyResultCode)ApplyResultCode.UnknownError;
            return false;
        }

        /// <summary>
        /// method to detect user is in user activity with type of user activity in case of download ,eg: audio call or in windows update, unless a ForceUpdate is requested.
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsUserActivityInProgress(out DownloadResultCode extensibleDownloadResultCode, bool isForceUpdate = false)
        {
            if (isForceUpdate)
            {
                _Logger.Info("Skipping UserActivity due to a ForceUpdate");
                extensibleDownloadResultCode = DownloadResultCode.UnknownError;
                return false;
            }
            var windowsUpdateMonitor = new WindowsUpdateMonitor();
            if (AudioSessionMonitor.IsConferenceCallOn() == true)
            {
                extensibleDownloadResultCode = DownloadResultCode.UserActivityConference;
                return true;
            }
            if (windowsUpdateMonitor.IsWindowsUpdateRunning() == true)
            {
                extensibleDownloadResultCode = DownloadResultCode.UserActivityWindowsUpdate;
                return true;
            }
            extensibleDownloadResultCode = DownloadResultCode.UnknownError;
            return false;
        }

        /// <summary>
        /// method to Register a event to notify client about the user activitystatus at regular interval
        /// </summary>
        public static void EnableRaisingEventsForUserActivity()
        {
            // A second enable call while polling is active does nothing.
            if (_timer == null)
            {
                _timer = new System.Timers.Timer(TIMER_INTERVAL);
                _timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
                _timer.Start();
            }
        }

        /// <summary>
        /// method to Un-Register a event which notifys client about the user activitystatus at regular interval
        /// </summary>
        public static void DisableRaisingEventsForUserActivity()
        {
            // Throws if no timer is active, so call it only after an enable call.
            _timer.Elapsed -= new ElapsedEventHandler(Timer_Elapsed);
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
        }

        /// <summary>
        /// Define the timer_handler for UsrActivity
        /// </summary>
        private static void Timer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            UserActivity userActivity = new UserActivity();
            // Fires once when activity ends, then the timer removes itself; polling repeats every
            // 60 s until then.
            if (!userActivity.IsUserActivityInProgress())
            {
                // Disabled before raising the event so a handler may re-enable polling without
                // being undone afterward.
                DisableRaisingEventsForUserActivity();
                UserActivityEndedEvent?.Invoke(null, e);
            }
        }


        /// <summary>
        /// Define notification time to track ServiceStatus
        /// </summary>
        private static void Notification_Timer(Object sender, ElapsedEventArgs e)
        {
            UserActivity userActivity = new UserActivity();           
            // Raises the same UserActivityEndedEvent, so subscribers cannot tell which condition
            // fired.
            if (userActivity.IsServiceAvailable())
            {
                DisableRaisingEventsForServiceAvailability();
                UserActivityEndedEvent?.Invoke(null, e);
            }
        }

        /// <summary>
        /// used to detect OBVIRIAService is running or start pending
        /// </summary>
        public bool IsServiceAvailable()
        {
            ServiceStateMonitor.ServiceStates currentServiceStatus = StateMonitorFactory.GetInstance().CurrentServiceState;
            // A start-pending state counts as available, so notification may precede a full start.
            return currentServiceStatus == ServiceStateMonitor.ServiceStates.Running || currentServiceStatus == ServiceStateMonitor.ServiceStates.ServicePending;
        }

        /// <summary>
        /// method to Register a event to notify client about the ObviriaService status at regular interval
        /// </summary>
        public static void EnableRaisingEventsForServiceAvailability()
        {
            if (_serviceTimer == null)
            {
                _serviceTimer = new System.Timers.Timer(TIMER_INTERVAL);
                _serviceTimer.Elapsed += new ElapsedEventHandler(Notification_Timer);
                _serviceTimer.Start();
            }
        }

        /// <summary>
        /// method to Un-Register a event which notifys client about the service availablity at regular    interval
        /// </summary>
        public static void DisableRaisingEventsForServiceAvailability()
        {
            _serviceTimer.Elapsed -= new ElapsedEventHandler(Notification_Timer);
            _serviceTimer.Stop();
            _serviceTimer.Dispose();
            _serviceTimer = null;
        }

        /// <summary>
        /// This is used to notify  on usr activity status in UserProcessNotificationsHandler 
        /// </summary>
        public void UserActivityStatusChanged(string status,UserActivityType userActivityType)
        {
            var userActivityEventInfo = new UserActivityEventInfo();
            // Any status other than the exact string "Started", including null, maps to Ended.
            userActivityEventInfo.ActivityStatus = status == "Started" ? UserActivityStatus.Started : UserActivityStatus.Ended;
            userActivityEventInfo.ActivityType = userActivityType;
            // The message format is the notification type name, a semicolon, then the JSON
            // payload.
            string message = ServiceStateMonitor.SSMNotificationTypes.USER_ACTIVITY.ToString() + ";" + Json.SerializeJSON<UserActivityEventInfo>(userActivityEventInfo);
            _monitor.SendNotification(message);
        }

    }
}
