/*
 * Decides whether Windows Update is downloading or installing, so that this can count as user
 * activity. IsWindowsUpdateRunning runs the checks in order. According to WMI the update service
 * must be running and not disabled, no pause value may exist in the registry, and the service's
 * process start time must be found. IsDownloadRunning and IsInstallRunning then examine only
 * events logged after that start time. The static constructor binds WindowsUpdateRebootRequired to
 * the RebootRequired registry key, which IsInstallRunning reads to decide whether a started
 * installation has finished.
 */
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Provider;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.FrameworkCore.Storage;
using Torritix.Obviria.Logger;
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using static UserActivityMonitor.WindowsUpdate.Constants;
using static Torritix.Obviria.FrameworkCore.Storage.Registry;

namespace Torritix.Obviria.UserActivityMonitor.WindowsUpdate
{
    /// <summary>
    /// To Monitor whether Windows Update is downloading or installing updates
    /// </summary>
    public class WindowsUpdateMonitor
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(WindowsUpdateMonitor));

        /// <summary>
        /// Runs once before the first instance is created, so the configuration is in place before
        /// IsInstallRunning calls WindowsUpdateRebootRequired.
        /// </summary>
        static WindowsUpdateMonitor()
        {
            ConfigManager.Configure(typeof(WindowsUpdateRebootRequired), new CacheProvider(new[] { WindowsUpdateRebootRequiredRegistryStorage }), true);
        }

        /// <summary>
        /// Builds a new RegistryStorage on each access; only the static constructor reads it.
        /// </summary>
        private static RegistryStorage WindowsUpdateRebootRequiredRegistryStorage => new RegistryStorage(WindowsUpdateRebootRequiredRegistryPath);
        /// <summary>
        /// To decipher if windows update is active and running
        /// </summary>
        /// <returns></returns>
        public bool IsWindowsUpdateRunning()
        {
            try
            {
                //check for service status
                if (!IsWindowsServiceRunning())
                {
                    return false;
                }

                // A pause value in the registry settings makes the answer false even if the logs
                // show activity.
                if (IsWindowsUpdatePaused())
                {
                    return false;
                }

                // This is DateTime.MinValue when the service has no process or its start time
                // can't be read, and both checks below then return false.
                DateTime serviceStartTime = FindLastServiceStartTime();

                //Check for the fact that download and Install is running
                return IsDownloadRunning(serviceStartTime) || IsInstallRunning(serviceStartTime);
            }
            catch (Exception ex)
            {
                // Uncaught WMI or event log failures end here as a logged error and a false
                // result.
                _Logger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// To decipher if windows update download is running
        /// </summary>
        /// <param name="serviceStartTime">start time of service</param>
        /// <returns></returns>
        public bool IsDownloadRunning(DateTime serviceStartTime)
        {
            // MinValue means no service start time was found, so there is no window of events to
            // examine.
            if (serviceStartTime == DateTime.MinValue)
            {
                return false;
            }

            // The start time is converted to UTC in round-trip format so it can be compared with
            // each event's SystemTime attribute.
            string eventQuery = $"*[System/Provider/@Name='{ProviderName}']" +
                                $"[System/EventID='{DownloadingStarted}']" +
                                $"[System/TimeCreated/@SystemTime > '{serviceStartTime.ToUniversalTime().ToString("o")}']";
            EventLogQuery eventsQuery = new EventLogQuery(global::UserActivityMonitor.WindowsUpdate.Constants.System, PathType.LogName, eventQuery);

            string eventsCompletedOrFailedQuery = $"*[System/Provider/@Name='{ProviderName}']" +
                                                $"[System/EventID='{DownloadingCompleted}' or System/EventID='{DownloadingFailed}']" +
                                                $"[System/TimeCreated/@SystemTime > '{serviceStartTime.ToUniversalTime().ToString("o")}']";
            EventLogQuery eventsCompletedOrFailedLogQuery = new EventLogQuery(WindowsUpdateClientLogName, PathType.LogName, eventsCompletedOrFailedQuery);
            // Reading newest first makes each reader's first record the most recent start or end,
            // and its time is kept for the recency test below.
            eventsQuery.ReverseDirection = true;
            eventsCompletedOrFailedLogQuery.ReverseDirection = true;
            using (EventLogReader Reader = new EventLogReader(eventsQuery))
            {

                EventRecord eventInstance = Reader.ReadEvent();
                int DlStartCount = 0;
                DateTime timestampStart = DateTime.MinValue;
                DateTime timestampEnd = DateTime.MinValue;

                if (eventInstance != null)
                {
                    DlStartCount = 1;
                    timestampStart = (DateTime)eventInstance.TimeCreated;
                    eventInstance.Dispose();

                    // The remaining start events are only counted and disposed.
                    while ((eventInstance = Reader.ReadEvent()) != null)
                    {
                        eventInstance.Dispose();
                        DlStartCount++;
                    }
                }
                using (EventLogReader ReaderEnd = new EventLogReader(eventsCompletedOrFailedLogQuery))
                {
                    int DlEndCount = 0;
                    EventRecord eventInstanceEnd = ReaderEnd.ReadEvent();
                    if (eventInstanceEnd != null)
                    {
                        DlEndCount = 1;
                        timestampEnd = (DateTime)eventInstanceEnd.TimeCreated;
                        eventInstanceEnd.Dispose();
                        while ((eventInstanceEnd = ReaderEnd.ReadEvent()) != null)
                        {
                            eventInstanceEnd.Dispose();
                            DlEndCount++;
                        }
                    }

                    // An event from the last 30 seconds counts as download activity on its own.
                    // Otherwise a download is running while starts outnumber completions plus
                    // failures: 3 starts and 2 ends give true, while 2 and 2 give false. With no
                    // events both timestamps stay MinValue, and MinValue plus 30 seconds is never
                    // later than now.
                    if (timestampStart.AddSeconds(30) > DateTime.Now || timestampEnd.AddSeconds(30) > DateTime.Now)
                    {
                        return true;
                    }
                    else return (DlStartCount > DlEndCount);
                }
            }
        }

        /// <summary>
        /// To decipher if windows update install is running
        /// </summary>
        /// <param name="serviceStartTime">start time of service</param>
        /// <returns></returns>
        public bool IsInstallRunning(DateTime serviceStartTime)
        {
            if (serviceStartTime == DateTime.MinValue)
            {
                return false;
            }

            // One query covers started, completed and failed installations, and only its newest
            // record is read.
            string eventQuery = $"*[System/Provider/@Name='{ProviderName}']" +
                    $"[System/EventID='{InstallationCompleted}' or System/EventID='{InstallationStarted}' or System/EventID='{InstallationFailed}']" +
                    $"[System/TimeCreated/@SystemTime > '{serviceStartTime.ToUniversalTime().ToString("o")}']";
            EventLogQuery eventsQuery = new EventLogQuery(global::UserActivityMonitor.WindowsUpdate.Constants.System, PathType.LogName, eventQuery);
            eventsQuery.ReverseDirection = true;

            EventRecord eventInstance;
            using (EventLogReader Reader = new EventLogReader(eventsQuery))
            {
                eventInstance = Reader.ReadEvent();                
            }

            // No installation event since the service started, or one without a time, means no
            // installation is running.
            if (eventInstance == null || !eventInstance.TimeCreated.HasValue)
            {
                return false;
            }
            // As with downloads, any installation event newer than 30 seconds counts as activity,
            // whatever its kind.
            if (eventInstance.TimeCreated.Value.AddSeconds(30) > DateTime.Now)
            {
                return true;
            }

            try
            {
                // If the latest event is a completion or a failure older than 30 seconds, the
                // method falls through to false.
                if (eventInstance.Id == InstallationStarted)
                {
                    foreach (EventProperty property in eventInstance.Properties)
                    {
                        // The first property value that parses as a non-empty GUID is taken as the
                        // update ID; an empty GUID is skipped and the scan continues.
                        if (Guid.TryParse(Convert.ToString(property.Value), out Guid updateID))
                        {
                            if (updateID == Guid.Empty)
                            {
                                _Logger.Warn("UpdateID is Empty ,Unable to Process");
                                continue;
                            }
                            // A true registry flag is treated as a finished installation, so the
                            // method returns false. If the lookup throws, the flag stays false and
                            // the installation is reported as still running.
                            bool installationCompleted = false;
                            try
                            {
                                installationCompleted = WindowsUpdateRebootRequired.IsWindowsUpdateRebootRequired(updateID.ToString());
                            }
                            catch (Exception ex)
                            {
                                _Logger.Error($"Error fetching reboot status for update ID {updateID}: {ex.Message}");
                            }
                            _Logger.Info($"WindowsUpdate: {eventInstance.FormatDescription()}, Id: {updateID}, InstallationCompleted: {installationCompleted}");
                            return !installationCompleted;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Error processing installation event record: " + ex.Message);
            }
            // Reached when no property holds a usable GUID or when reading the event properties
            // fails.
            return false;
        }

        /// <summary>
        /// To decipher if windows update windows service is running
        /// </summary>
        /// <returns></returns>
        public bool IsWindowsServiceRunning()
        {
            try
            {
                // A service with no WMI entry produces no rows, so the method returns false.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT {ServiceState}, {ServiceStartMode} FROM Win32_Service WHERE Name='{ServiceName}'"))
                using (ManagementObjectCollection services = searcher.Get())
                {
                    foreach (ManagementObject obj in services)
                    {
                        string startType = obj[ServiceStartMode].ToString();
                        string state = obj[ServiceState].ToString();
                        obj.Dispose();
                        // Running alone is not enough; a service whose start mode is Disabled does
                        // not count.
                        if (startType != Disabled && state == Running)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A WMI failure is logged and treated as the service not running.
                _Logger.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// To decipher the start time of last Windows Update windows service start
        /// </summary>
        /// <returns></returns>
        public DateTime FindLastServiceStartTime()
        {
            // Unlike IsWindowsServiceRunning, this method doesn't catch WMI errors, so they reach
            // IsWindowsUpdateRunning.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT {ProcessId} FROM Win32_Service WHERE Name='{ServiceName}'"))
            using (ManagementObjectCollection services = searcher.Get())
            {
                DateTime serviceStartTime = DateTime.MinValue;
                foreach (ManagementObject obj in services)
                {
                    uint pid = (uint)obj[ProcessId];
                    obj.Dispose();
                    // A stopped service reports process ID 0, so MinValue is returned and both
                    // event checks return false.
                    if (pid == 0)
                    {
                        return serviceStartTime;
                    }
                    // If the process has exited or its start time can't be read, the exception is
                    // swallowed and the time stays MinValue.
                    try
                    {
                        serviceStartTime = Process.GetProcessById((int)pid).StartTime;
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                    }
                }
                return serviceStartTime;
            }
        }

        /// <summary>
        /// To decipher if windows updates paused from UX customer
        /// </summary>
        /// <returns></returns>
        public bool IsWindowsUpdatePaused()
        {
            // Paused means at least one pause value exists. The stored time is not compared with
            // the current date, so an expired value still counts.
            if (IsPauseRegistryKeysSet())
            {
                return true;
            }
            return false;
        }

        private bool IsPauseRegistryKeysSet()
        {
            string[] regKeys = { WindowsUpdatePauseRegistryPath + PauseUpdatesExpiryTime, WindowsUpdatePauseRegistryPath + PauseFeatureUpdatesEndTime, WindowsUpdatePauseRegistryPath + PauseFeatureUpdatesStartTime, WindowsUpdatePauseRegistryPath + PauseQualityUpdatesEndTime,
            WindowsUpdatePauseRegistryPath + PauseQualityUpdatesStartTime};
            // A value counts as set when GetValue returns something other than the null default.
            return GetValue(regKeys[0], null) != null || GetValue(regKeys[0], null) != null || GetValue(regKeys[1], null) != null || GetValue(regKeys[2], null) != null || GetValue(regKeys[3], null) != null || GetValue(regKeys[4], null) != null;
        }

    }
}
