namespace Torritix.Obviria.Update
{
    /// <summary>
    /// Kinds of notification that the service shows to the user.
    /// </summary>
    public enum NotificationType
    {
        REBOOT,
        REBOOT_REQUIRED,
        REBOOT_SUPPRESSED,
        REBOOT_INTERVAL_ELAPSED,
        UPDATE_NOTIFY_REBOOT,
        PriorityUpdateNotification,
        STANDARD_POPUP,
        FULL_SCREEN_POPUP_STATUS,
        FULL_SCREEN_POPUP_NO_STATUS,
        CleanUpInstallationDeferred,
        CleanUpInstallationProgress
    }
}
