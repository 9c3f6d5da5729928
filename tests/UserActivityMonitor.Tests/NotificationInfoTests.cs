/*
 * Checks the static kind classifiers of NotificationInfo on one matching kind and one non-matching
 * kind each. Also checks that Equals matches two infos by kind, and that it is false for null and
 * for a bare NotificationType.
 */
using Torritix.Obviria.ServiceShell.Notifications;
using Torritix.Obviria.Update;
using Xunit;

namespace UserActivityMonitor.Tests
{
    public class NotificationInfoTests
    {
        [Fact]
        public void ClassifiesKindsAndComparesByKind()
        {
            Assert.True(NotificationInfo.IsRebootRelatedNotification(NotificationType.REBOOT_SUPPRESSED));
            Assert.False(NotificationInfo.IsRebootRelatedNotification(NotificationType.STANDARD_POPUP));
            Assert.True(NotificationInfo.IsUserActionableNotification(NotificationType.CleanUpInstallationProgress));
            Assert.False(NotificationInfo.IsUserActionableNotification(NotificationType.REBOOT));

            var popup = new NotificationInfo(new ApplicationInfo(), NotificationType.STANDARD_POPUP);
            // ApplicationInfo does not override Equals, so the two instances differ by reference;
            // the test expects equality from the kind alone.
            Assert.True(popup.Equals(new NotificationInfo(new ApplicationInfo(), NotificationType.STANDARD_POPUP)));
            Assert.False(popup.Equals(new NotificationInfo(new ApplicationInfo(), NotificationType.REBOOT)));
            Assert.False(popup.Equals(null));
            Assert.False(popup.Equals(NotificationType.STANDARD_POPUP));
        }
    }
}
