using System;
using System.IO;
using System.Linq;
using CSCore.CoreAudioAPI;
using Torritix.Obviria.ServiceShell.Configuration;
using Torritix.Obviria.Update;
using Torritix.Obviria.UserActivityMonitor;
using Xunit;

namespace UserActivityMonitor.Tests
{
    public class UserActivityTests : HostTest
    {
        private readonly UserActivity _userActivity = new UserActivity();

        public UserActivityTests()
        {
            WriteLog("System", (44, DateTime.Now, ""));
        }

        [Fact]
        public void ConferenceUnknownWhileAudioInstallsAndNoneWithoutExplorer()
        {
            ServiceCfg.UpdateScheduler.IsAudioInstallationRunning = true;
            try
            {
                Assert.Null(AudioSessionMonitor.IsConferenceCallOn());
                Assert.False(_userActivity.IsUserActivityInProgress());
            }
            finally
            {
                ServiceCfg.UpdateScheduler.IsAudioInstallationRunning = false;
            }
            Assert.False(AudioSessionMonitor.IsConferenceCallOn());
        }

        [Fact]
        public void GetSessionsDropsSystemSoundSessions()
        {
            File.WriteAllLines(Environment.GetEnvironmentVariable("AUDIO_SESSIONS_FILE"), new[]
            {
                "Capture\tActive\tzoom.exe\tAudioSessionStateActive\tfalse",
                "Capture\tActive\tsystem\tAudioSessionStateActive\ttrue",
                "Capture\tActive\tteams.exe\tAudioSessionStateInactive\tfalse"
            });
            var devices = new MMDeviceEnumerator().EnumAudioEndpoints(DataFlow.Capture, DeviceState.Active).ToList();

            var sessions = AudioSessionMonitor.GetSessions(devices);

            Assert.Equal(new[] { "zoom.exe", "teams.exe" }, sessions.Select(s => s.SessionIdentifier));
        }

        [Fact]
        public void WindowsUpdateBusyUnlessForced()
        {
            SetService("Running", "Manual", OwnProcessId);

            Assert.True(_userActivity.IsUserActivityInProgress());
            Assert.True(_userActivity.IsUserActivityInProgress(out UserActivityType type));
            Assert.Equal(UserActivityType.WindowsUpdate, type);
            Assert.True(_userActivity.IsUserActivityInProgress(out ExtensibleApplyResultCode applyCode));
            Assert.Equal(ExtensibleApplyResultCode.UserActivityWindowsUpdate, applyCode);
            Assert.True(_userActivity.IsUserActivityInProgress(out DownloadResultCode downloadCode));
            Assert.Equal(DownloadResultCode.UserActivityWindowsUpdate, downloadCode);

            Assert.False(_userActivity.IsUserActivityInProgress(out applyCode, true));
            Assert.Equal(ExtensibleApplyResultCode.UnknownError, applyCode);
            Assert.False(_userActivity.IsUserActivityInProgress(out downloadCode, true));
            Assert.Equal(DownloadResultCode.UnknownError, downloadCode);
        }

        [Fact]
        public void IdleWhenTheUpdateServiceIsStopped()
        {
            SetService("Stopped", "Manual", OwnProcessId);

            Assert.False(_userActivity.IsUserActivityInProgress());
            Assert.False(_userActivity.IsUserActivityInProgress(out UserActivityType type));
            Assert.Equal(UserActivityType.None, type);
            Assert.False(_userActivity.IsUserActivityInProgress(out ExtensibleApplyResultCode applyCode));
            Assert.Equal(ExtensibleApplyResultCode.UnknownError, applyCode);
            Assert.False(_userActivity.IsUserActivityInProgress(out DownloadResultCode downloadCode));
            Assert.Equal(DownloadResultCode.UnknownError, downloadCode);
        }
    }
}
