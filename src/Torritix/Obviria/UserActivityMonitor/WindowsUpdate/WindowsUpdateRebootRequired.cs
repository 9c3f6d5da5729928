/*
 * Reads a reboot-required flag for one update ID through the handler that WindowsUpdateMonitor
 * binds to the RebootRequired registry key.
 */
namespace Torritix.Obviria.UserActivityMonitor.WindowsUpdate
{
    using Torritix.Obviria.Configuration.ConfigHandlerAttributes;
    using System;
    using Torritix.Obviria.Configuration;

    public static class WindowsUpdateRebootRequired
    {
        private static readonly ConfigHandler _ConfigHandler = ConfigManager.GetHandler(typeof(WindowsUpdateRebootRequired));

        [SelectAll]
        public static bool IsWindowsUpdateRebootRequired(string updateId)
        {
            try
            {
                // 1 indicates reboot is required for the update, 0 otherwise
                return _ConfigHandler.Get<int>(0, updateId, nameof(IsWindowsUpdateRebootRequired)) == 1;
            }
            catch (Exception)
            {
                // A read failure reports no reboot required, which IsInstallRunning treats as the
                // installation still running.
                return false;
            }
        }
    }
}
