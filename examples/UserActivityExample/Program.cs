/*
 * Runs the UserActivity checks once from a console: the busy flag with its activity type, then the
 * apply and download result codes without and then with a forced update, then a Started status
 * change echoed through the shared monitor's client messages, and last a wait of up to three
 * minutes for the ended event.
 */
using System;
using System.Threading;
using Torritix.Obviria.Update;
using Torritix.Obviria.UserActivityMonitor;

namespace UserActivityExample
{
    /// <summary>
    /// Asks the monitor what the user is doing and prints the answers.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var userActivity = new UserActivity();
            bool busy = userActivity.IsUserActivityInProgress(out UserActivityType type);
            Console.WriteLine($"User activity in progress: {busy} ({type})");

            foreach (bool isForceUpdate in new[] { false, true })
            {
                userActivity.IsUserActivityInProgress(out ExtensibleApplyResultCode applyCode, isForceUpdate);
                userActivity.IsUserActivityInProgress(out DownloadResultCode downloadCode, isForceUpdate);
                Console.WriteLine($"Forced update {isForceUpdate}: apply {applyCode}, download {downloadCode}");
            }

            // The handler must be attached before UserActivityStatusChanged, because only
            // listeners present when the message is sent receive it.
            StateMonitorFactory.GetInstance().NotificationSent += (sender, message) => Console.WriteLine($"Client message: {message}");
            userActivity.UserActivityStatusChanged("Started", type);

            var ended = new ManualResetEventSlim();
            UserActivity.UserActivityEndedEvent += (sender, e) => ended.Set();
            UserActivity.EnableRaisingEventsForUserActivity();
            Console.WriteLine("Checking every 60 s for the activity to end...");
            // Wait returns false when the three minutes pass without Set, which selects the second
            // text.
            Console.WriteLine(ended.Wait(TimeSpan.FromMinutes(3)) ? "UserActivityEndedEvent raised" : "Activity still in progress after 3 minutes");
        }
    }
}
