namespace UserActivityMonitor.WindowsUpdate
{
    /// <summary>
    /// Constants used for Monitoring Windows Update
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Reboot-required key read through the config cache; IsWindowsUpdateRebootRequired treats
        /// a stored value of 1 under an update id as installed and waiting for reboot.
        /// </summary>
        public const string WindowsUpdateRebootRequiredRegistryPath = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired";

        /// <summary>
        /// Ends with a backslash so value names can be appended directly, giving the full value
        /// path queried by the pause check.
        /// </summary>
        public const string WindowsUpdatePauseRegistryPath = @"HKLM\SOFTWARE\Microsoft\WindowsUpdate\UX\Settings\";

        /// <summary>
        /// Windows Update Service name
        /// </summary>
        public const string ServiceName = "wuauserv";

        /// <summary>
        /// Service start mode status for the service
        /// </summary>
        public const string ServiceStartMode = "StartMode";

        /// <summary>
        /// Service state (running, disabled etc)
        /// </summary>
        public const string ServiceState = "State";

        /// <summary>
        /// Service disabled status for service
        /// </summary>
        public const string Disabled = "Disabled";

        /// <summary>
        /// Service running state for service
        /// </summary>
        public const string Running = "Running";

        /// <summary>
        /// Service process Id for service
        /// </summary>
        public const string ProcessId = "ProcessId";

        /// <summary>
        /// System Win Event Log
        /// </summary>
        public const string System = "System";

        /// <summary>
        /// Provider name in Win Event Log for Windows Update
        /// </summary>
        public const string ProviderName = "Microsoft-Windows-WindowsUpdateClient";

        /// <summary>
        /// Win OS Event Log for Windows Update
        /// </summary>
        public const string WindowsUpdateClientLogName = "Microsoft-Windows-WindowsUpdateClient/Operational";

        /// <summary>
        /// Windows Update Download started
        /// https://docs.microsoft.com/en-us/previous-versions/windows/it-pro/windows-server-2008-R2-and-2008/dd939801(v=ws.10)
        /// </summary>
        public const int DownloadingStarted = 44;

        /// <summary>
        /// Windows Update Download Completed
        /// </summary>
        public const int DownloadingCompleted = 41;

        /// <summary>
        /// Windows Update Download failed
        /// </summary>
        public const int DownloadingFailed = 31;

        /// <summary>
        /// Windows Update Install started
        /// </summary>
        public const int InstallationStarted = 43;

        /// <summary>
        /// Windows Update Install completed
        /// </summary>
        public const int InstallationCompleted = 19;

        /// <summary>
        /// Windows Update Install failed
        /// </summary>
        public const int InstallationFailed = 20;

        /// <summary>
        /// Registry Key expiry time for pausing updates
        /// </summary>
        public const string PauseUpdatesExpiryTime = "PauseUpdatesExpiryTime";

        /// <summary>
        /// Feature update pause end time
        /// </summary>
        public const string PauseFeatureUpdatesEndTime = "PauseFeatureUpdatesEndTime";

        /// <summary>
        /// Feature update pause start time
        /// </summary>
        public const string PauseFeatureUpdatesStartTime = "PauseFeatureUpdatesStartTime";

        /// <summary>
        /// Quality update pause end time
        /// </summary>
        public const string PauseQualityUpdatesEndTime = "PauseQualityUpdatesEndTime";

        /// <summary>
        /// Quality update pause start time
        /// </summary>
        public const string PauseQualityUpdatesStartTime = "PauseQualityUpdatesStartTime";
    }
}
