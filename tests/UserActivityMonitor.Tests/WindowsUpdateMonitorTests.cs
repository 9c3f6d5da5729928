/*
 * Tests that the update monitor reads host state as intended: each test writes event log entries,
 * service state or registry values through the base class helpers, then checks what the monitor or
 * the reboot check reports. Assertions inside a test run in order, so each one sees the state set
 * by the steps above it.
 */
using System;
using Torritix.Obviria.UserActivityMonitor.WindowsUpdate;
using Xunit;

namespace UserActivityMonitor.Tests
{
    public class WindowsUpdateMonitorTests : HostTest
    {
        private const string Operational = "Microsoft-Windows-WindowsUpdateClient/Operational";
        /// <summary>
        /// xUnit creates a new class instance per test, so every test gets a fresh monitor.
        /// </summary>
        private readonly WindowsUpdateMonitor _monitor = new WindowsUpdateMonitor();

        [Fact]
        public void RunningForADownloadStartedSinceTheServiceStartedUnlessStoppedDisabledOrPaused()
        {
            WriteLog("System", (44, DateTime.Now, ""));
            SetService("Running", "Manual", OwnProcessId);
            Assert.True(_monitor.IsWindowsUpdateRunning());

            // With process id 0, no service start time is found (DateTime.MinValue), and the
            // monitor reports not running even with an event 44 logged.
            SetService("Running", "Manual", 0);
            Assert.Equal(DateTime.MinValue, _monitor.FindLastServiceStartTime());
            Assert.False(_monitor.IsWindowsUpdateRunning());

            SetService("Stopped", "Manual", OwnProcessId);
            Assert.False(_monitor.IsWindowsUpdateRunning());
            SetService("Running", "Disabled", OwnProcessId);
            Assert.False(_monitor.IsWindowsUpdateRunning());

            SetService("Running", "Manual", OwnProcessId);
            // A pause start value alone turns the result false while the service is running and
            // manual.
            SetValue(PauseKey, "PauseQualityUpdatesStartTime", "2026-01-01T00:00:00Z");
            Assert.False(_monitor.IsWindowsUpdateRunning());
        }

        [Fact]
        public void DownloadRunsWhileMoreStartedThanEndedSinceTheServiceStarted()
        {
            DateTime serviceStart = DateTime.Now.AddHours(-1);
            // One event 44 falls before serviceStart and two after it.
            WriteLog("System", (44, serviceStart.AddMinutes(-5), ""), (44, DateTime.Now.AddMinutes(-10), ""), (44, DateTime.Now.AddMinutes(-5), ""));
            WriteLog(Operational, (41, DateTime.Now.AddMinutes(-8), ""));
            Assert.True(_monitor.IsDownloadRunning(serviceStart));

            // The event 31, five minutes after the event 41, makes the download no longer count as
            // running.
            WriteLog(Operational, (41, DateTime.Now.AddMinutes(-8), ""), (31, DateTime.Now.AddMinutes(-3), ""));
            Assert.False(_monitor.IsDownloadRunning(serviceStart));
            // A start time of DateTime.MinValue gives false.
            Assert.False(_monitor.IsDownloadRunning(DateTime.MinValue));
        }

        [Fact]
        public void InstallRunsUntilItsUpdateIsFlaggedForReboot()
        {
            DateTime serviceStart = DateTime.Now.AddHours(-1);
            string updateId = Guid.NewGuid().ToString();
            // The event 43 carries the update id in braces, but the reboot flag below is keyed by
            // the bare id.
            WriteLog("System", (19, DateTime.Now.AddMinutes(-10), ""), (43, DateTime.Now.AddMinutes(-5), "{" + updateId + "}"));
            Assert.True(_monitor.IsInstallRunning(serviceStart));

            SetValue(RebootRequiredKey, updateId, 1);
            Assert.False(_monitor.IsInstallRunning(serviceStart));

            WriteLog("System", (43, DateTime.Now.AddMinutes(-10), "{" + updateId + "}"), (20, DateTime.Now.AddMinutes(-5), ""));
            Assert.False(_monitor.IsInstallRunning(serviceStart));
            // A new event 19 after the 20 makes the install count as running again.
            WriteLog("System", (19, DateTime.Now, ""));
            Assert.True(_monitor.IsInstallRunning(serviceStart));
        }

        [Fact]
        public void RebootRequiredForAFlagOfOneAndSeesAFlagWrittenLater()
        {
            string updateId = Guid.NewGuid().ToString();
            Assert.False(WindowsUpdateRebootRequired.IsWindowsUpdateRebootRequired(updateId));
            SetValue(RebootRequiredKey, updateId, 1);
            Assert.True(WindowsUpdateRebootRequired.IsWindowsUpdateRebootRequired(updateId));

            string otherId = Guid.NewGuid().ToString();
            // A flag of 0 does not count as a reboot requirement; only 1 does.
            SetValue(RebootRequiredKey, otherId, 0);
            Assert.False(WindowsUpdateRebootRequired.IsWindowsUpdateRebootRequired(otherId));
        }
    }
}
