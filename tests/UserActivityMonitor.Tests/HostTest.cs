using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UserActivityMonitor.Tests
{
    /// <summary>
    /// Sets the input of the stand-ins and Mono's registry for a test, and clears it afterwards.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected const string ServiceKey = @"SYSTEM\CurrentControlSet\Services\wuauserv";
        protected const string PauseKey = @"SOFTWARE\Microsoft\WindowsUpdate\UX\Settings";
        protected const string RebootRequiredKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired";
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/win/2004/08/events/event";
        /// <summary>
        /// A GUID folder name keeps each test's log and session files apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected HostTest()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("EVENT_LOG_DIR", _dir);
            Environment.SetEnvironmentVariable("AUDIO_SESSIONS_FILE", Path.Combine(_dir, "sessions.txt"));
            // An empty file gives the audio stub no devices, so no conference is found unless a
            // test writes session lines.
            File.WriteAllText(Path.Combine(_dir, "sessions.txt"), "");
        }

        protected static void SetService(string state, string startMode, int processId)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(ServiceKey))
            {
                key.SetValue("State", state);
                key.SetValue("StartMode", startMode);
                // ProcessId is stored as a DWORD, so the management stub reads it back as uint;
                // State and StartMode are stored as strings.
                key.SetValue("ProcessId", processId, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// This test's own process, which started before any event that the test writes, serves
        /// as the service's process.
        /// </summary>
        protected static readonly int OwnProcessId = Process.GetCurrentProcess().Id;

        /// <summary>
        /// Registry.SetValue creates the key when it is missing and picks the value kind from the
        /// .NET type, so an int becomes a DWORD.
        /// </summary>
        protected static void SetValue(string key, string name, object value) => Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + key, name, value);

        protected void WriteLog(string log, params (int Id, DateTime Time, string Data)[] events)
        {
            // Every event gets the provider name that the stub filters on and a UTC round-trip
            // SystemTime. The log name's '/' becomes %4, so "A/B" is saved as A%4B.xml.
            new XElement("Events", events.Select(e => new XElement(Ns + "Event",
                new XElement(Ns + "System",
                    new XElement(Ns + "Provider", new XAttribute("Name", "Microsoft-Windows-WindowsUpdateClient")),
                    new XElement(Ns + "EventID", e.Id),
                    new XElement(Ns + "TimeCreated", new XAttribute("SystemTime", e.Time.ToUniversalTime().ToString("o")))),
                new XElement(Ns + "EventData", new XElement(Ns + "Data", e.Data)))))
                .Save(Path.Combine(_dir, log.Replace("/", "%4") + ".xml"));
        }

        public virtual void Dispose()
        {
            foreach (string key in new[] { ServiceKey, PauseKey, RebootRequiredKey })
            {
                // false means an absent key does not throw, because most tests set only some of
                // these keys.
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
            // The recursive delete removes the written logs and sessions.txt together.
            Directory.Delete(_dir, true);
        }
    }
}
