/*
 * Tests how UserActivity reports outward. Status changes should reach the shared
 * ServiceStateMonitor's listeners as USER_ACTIVITY messages with a JSON payload.
 * UserActivityEndedEvent should fire only after the logged activity ends, and service availability
 * should follow the monitor's state. The static ended event and the monitor are shared by all
 * tests. So each test subscribes in its constructor, then unsubscribes and resets the monitor to
 * Stopped in Dispose.
 */
using System;
using System.Threading;
using Torritix.Obviria.Update;
using Torritix.Obviria.UserActivityMonitor;
using Xunit;

namespace UserActivityMonitor.Tests
{
    public class NotificationTests : HostTest
    {
        private readonly UserActivity _userActivity = new UserActivity();
        private readonly ServiceStateMonitor _monitor = StateMonitorFactory.GetInstance();
        private readonly ManualResetEventSlim _ended = new ManualResetEventSlim();

        public NotificationTests()
        {
            UserActivity.UserActivityEndedEvent += OnEnded;
        }

        private void OnEnded(object sender, EventArgs e) => _ended.Set();

        [Fact]
        public void StatusChangeReachesTheMonitorsListeners()
        {
            string message = null;
            EventHandler<string> listener = (sender, m) => message = m;
            _monitor.NotificationSent += listener;
            try
            {
                _userActivity.UserActivityStatusChanged("Started", UserActivityType.Conference);
                // ActivityStatus 0 is Started and ActivityType 1 is Conference, because the enums
                // are serialized as numbers.
                Assert.Equal("USER_ACTIVITY;{\"ActivityStatus\":0,\"ActivityType\":1}", message);
                _userActivity.UserActivityStatusChanged("started", UserActivityType.WindowsUpdate);
                // The lowercase "started" yields ActivityStatus 1, Ended, so the test expects the
                // status text to be matched by case.
                Assert.Equal("USER_ACTIVITY;{\"ActivityStatus\":1,\"ActivityType\":2}", message);
            }
            finally
            {
                // Removing the listener in finally keeps it off the shared monitor for later
                // tests, even when an assertion fails.
                _monitor.NotificationSent -= listener;
            }
        }

        [Fact]
        public void ActivityEndedIsRaisedOnceNoActivityIsFound()
        {
            SetService("Running", "Manual", OwnProcessId);
            // With the service running in this process and event 44 logged after the process
            // started, the user activity counts as in progress.
            WriteLog("System", (44, DateTime.Now, ""));
            UserActivity.EnableRaisingEventsForUserActivity();

            // The long waits leave room for the periodic check to run at least once; here the
            // event must not fire while event 44 still stands.
            Assert.False(_ended.Wait(65000));
            // A later event 41 in the Windows Update client log is expected to end the activity,
            // so the ended event should fire within the next 70 s.
            WriteLog("Microsoft-Windows-WindowsUpdateClient/Operational", (41, DateTime.Now, ""));
            Assert.True(_ended.Wait(70000));
            Assert.Throws<NullReferenceException>(() => UserActivity.DisableRaisingEventsForUserActivity());
        }

        [Fact]
        public void ServiceAvailabilityIsRaisedWhileRunningOrPending()
        {
            // The monitor starts each test Stopped, which counts as unavailable; ServicePending
            // and Running both count as available.
            Assert.False(_userActivity.IsServiceAvailable());
            _monitor.CurrentServiceState = ServiceStateMonitor.ServiceStates.ServicePending;
            Assert.True(_userActivity.IsServiceAvailable());
            _monitor.CurrentServiceState = ServiceStateMonitor.ServiceStates.Running;
            Assert.True(_userActivity.IsServiceAvailable());
            SetService("Running", "Manual", OwnProcessId);
            WriteLog("System", (44, DateTime.Now, ""));
            UserActivity.EnableRaisingEventsForUserActivity();

            UserActivity.EnableRaisingEventsForServiceAvailability();

            // The test expects the ended event even though event 44 is logged, once
            // service-availability raising is enabled with the monitor Running.
            Assert.True(_ended.Wait(70000));
            Assert.Throws<NullReferenceException>(() => UserActivity.DisableRaisingEventsForServiceAvailability());
            UserActivity.DisableRaisingEventsForUserActivity();
        }

        public override void Dispose()
        {
            UserActivity.UserActivityEndedEvent -= OnEnded;
            // The monitor is a process-wide singleton, so its state is reset for the next test.
            _monitor.CurrentServiceState = ServiceStateMonitor.ServiceStates.Stopped;
            base.Dispose();
        }
    }
}
