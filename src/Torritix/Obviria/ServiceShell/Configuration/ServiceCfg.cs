namespace Torritix.Obviria.ServiceShell.Configuration
{
    /// <summary>
    /// Settings and state of the service shell.
    /// </summary>
    public static class ServiceCfg
    {
        public static class UpdateScheduler
        {
            /// <summary>
            /// Set by the update scheduler while an audio driver installs.
            /// </summary>
            public static bool IsAudioInstallationRunning { get; set; }
        }
    }
}
