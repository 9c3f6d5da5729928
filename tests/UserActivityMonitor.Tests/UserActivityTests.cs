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
            // IsAudioInstallationRunning is static, so the finally clears it for other tests even
            // when an assertion fails.
            ServiceCfg.UpdateScheduler.IsAudioInstallationRunning = true;
            try
            {
                // While an audio driver installs, the conference state is unknown, given as null,
                // and the overall check reports no activity.
                Assert.Null(AudioSessionMonitor.IsConferenceCallOn());
                Assert.False(_userActivity.IsUserActivityInProgress());
            }
            finally
            {
                ServiceCfg.UpdateScheduler.IsAudioInstallationRunning = false;
            }
            // With the flag cleared and an empty sessions file, no capture session exists, so the
            // result is false rather than null.
            Assert.False(AudioSessionMonitor.IsConferenceCallOn());
        }

        [Fact]
        public void GetSessionsDropsSystemSoundSessions()
        {
            // Each line becomes one active capture device with one session; the second line is a
            // system-sound session.
            File.WriteAllLines(Environment.GetEnvironmentVariable("AUDIO_SESSIONS_FILE"), new[]
            {
                "Capture\tActive\tzoom.exe\tAudioSessionStateActive\tfalse",
                "Capture\tActive\tsystem\tAudioSessionStateActive\ttrue",
                "Capture\tActive\tteams.exe\tAudioSessionStateInactive\tfalse"
            });
            var devices = new MMDeviceEnumerator().EnumAudioEndpoints(DataFlow.Capture, DeviceState.Active).ToList();

            var sessions = AudioSessionMonitor.GetSessions(devices);

            // The inactive teams.exe session is kept and only the system-sound one is dropped, so
            // GetSessions filters on IsSystemSoundSession and not on state; the order follows the
            // file.
            Assert.Equal(new[] { "zoom.exe", "teams.exe" }, sessions.Select(s => s.SessionIdentifier));
        }

        [Fact]
        public void WindowsUpdateBusyUnlessForced()
        {
            // A running service owned by this process, together with the constructor's event 44,
            // should make Windows Update count as busy.
            SetService("Running", "Manual", OwnProcessId);

            AssertActivity(true, UserActivityType.WindowsUpdate, ExtensibleApplyResultCode.UserActivityWindowsUpdate, DownloadResultCode.UserActivityWindowsUpdate);

            // A forced update ignores that activity: both overloads give false with UnknownError.
            Assert.False(_userActivity.IsUserActivityInProgress(out ExtensibleApplyResultCode applyCode, true));
            Assert.Equal(ExtensibleApplyResultCode.UnknownError, applyCode);
            Assert.False(_userActivity.IsUserActivityInProgress(out DownloadResultCode downloadCode, true));
            Assert.Equal(DownloadResultCode.UnknownError, downloadCode);
        }

        [Fact]
        public void IdleWhenTheUpdateServiceIsStopped()
        {
            // A stopped service means no activity, with type None and UnknownError codes, despite
            // event 44.
            SetService("Stopped", "Manual", OwnProcessId);

            AssertActivity(false, UserActivityType.None, ExtensibleApplyResultCode.UnknownError, DownloadResultCode.UnknownError);
        }

        private void AssertActivity(bool busy, UserActivityType type, ExtensibleApplyResultCode applyCode, DownloadResultCode downloadCode)
        {
            Assert.Equal(busy, _userActivity.IsUserActivityInProgress());
            Assert.Equal(busy, _userActivity.IsUserActivityInProgress(out UserActivityType actualType));
            Assert.Equal(type, actualType);
            Assert.Equal(busy, _userActivity.IsUserActivityInProgress(out ExtensibleApplyResultCode actualApplyCode));
            Assert.Equal(applyCode, actualApplyCode);
            Assert.Equal(busy, _userActivity.IsUserActivityInProgress(out DownloadResultCode actualDownloadCode));
            Assert.Equal(downloadCode, actualDownloadCode);
        }
    }
}
