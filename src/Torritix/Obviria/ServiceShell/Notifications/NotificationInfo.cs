/*
 * Pairs an application with a notification type and sorts types into two groups, reboot-related
 * and user-actionable, through static checks. Equality looks only at the type, so two instances
 * for different applications compare equal. A static queue holds instances at class level, outside
 * any single object.
 */
using System.Collections.Generic;
using Torritix.Obviria.Update;
using Torritix.Obviria.FrameworkCore;

namespace Torritix.Obviria.ServiceShell.Notifications
{
    public class NotificationInfo
    {
        internal ApplicationInfo AppInfo { get; set; }
        internal NotificationType NotifType { get; set; }

        public NotificationInfo(ApplicationInfo appInfo, NotificationType notificationType)
        {
            this.AppInfo = appInfo;
            this.NotifType = notificationType;
        }
        /// <summary>
        /// Matches five reboot types. For example, REBOOT_SUPPRESSED gives true, and STANDARD_POPUP
        /// gives false.
        /// </summary>
        public static bool IsRebootRelatedNotification(NotificationType notificationType)
        {
            return    notificationType == NotificationType.REBOOT 
                   || notificationType == NotificationType.REBOOT_REQUIRED
                   || notificationType == NotificationType.REBOOT_SUPPRESSED
                   || notificationType == NotificationType.REBOOT_INTERVAL_ELAPSED
                   || notificationType == NotificationType.UPDATE_NOTIFY_REBOOT;
        }

        /// <summary>
        /// Matches six types, which include both cleanup-installation states. No type checked here
        /// is also checked by the reboot test.
        /// </summary>
        public static bool IsUserActionableNotification(NotificationType notificationType)
        {
            return       notificationType == NotificationType.PriorityUpdateNotification 
                      || notificationType == NotificationType.STANDARD_POPUP
                      || notificationType == NotificationType.FULL_SCREEN_POPUP_STATUS
                      || notificationType == NotificationType.FULL_SCREEN_POPUP_NO_STATUS
                      || notificationType == NotificationType.CleanUpInstallationDeferred
                      || notificationType == NotificationType.CleanUpInstallationProgress;

        }
        /// <summary>
        /// A null argument or one that is not a NotificationInfo becomes null after the cast, so
        /// the result is false.
        /// </summary>
        public override bool Equals(object obj)
        {
            NotificationInfo notificationInfo = obj as NotificationInfo;
            return Equals(notificationInfo);
        }
        private bool Equals(NotificationInfo notificationInfo)
        {
            // AppInfo is left out of the comparison on purpose, so matching depends on NotifType
            // alone.
            return notificationInfo != null && notificationInfo.NotifType == this.NotifType;
        }
        /// <summary>
        /// This static queue is shared by every user of the class, and its contents stay until code
        /// removes them.
        /// </summary>
        public static Queue<NotificationInfo> TempNotificationQueue = new Queue<NotificationInfo>();
    }
}
