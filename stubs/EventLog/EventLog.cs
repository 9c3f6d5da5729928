// Stand-in for the Windows event log, which Mono lacks. Each log is an XML file of <Event> elements
// in the shape that Windows exports, named after the log with '/' as %4 (System.xml,
// Microsoft-Windows-WindowsUpdateClient%4Operational.xml), in the folder that EVENT_LOG_DIR names.
// Queries select by provider name, event ids and a lower time bound.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace System.Diagnostics.Eventing.Reader
{
    public enum PathType { LogName = 1, FilePath = 2 }

    public class EventLogQuery
    {
        /// <summary>
        /// pathType is ignored, so the path is always read as a log name that maps to an XML file;
        /// in .NET, PathType.FilePath opens an exported log file instead.
        /// </summary>
        public EventLogQuery(string path, PathType pathType, string query)
        {
            Path = path;
            Query = query;
        }

        internal string Path { get; }
        internal string Query { get; }
        public bool ReverseDirection { get; set; }
    }

    public class EventLogReader : IDisposable
    {
        private readonly IEnumerator<EventRecord> _events;

        public EventLogReader(EventLogQuery eventQuery)
        {
            string provider = Regex.Match(eventQuery.Query, @"Provider/@Name='([^']*)'").Groups[1].Value;
            var ids = Regex.Matches(eventQuery.Query, @"EventID='(\d+)'").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
            // Only the provider name, the EventID values and a SystemTime lower bound are taken
            // from the query, and other clauses are ignored. A query without that bound throws
            // here, whereas .NET accepts any valid XPath query.
            DateTime after = XmlConvert.ToDateTime(Regex.Match(eventQuery.Query, @"@SystemTime > '([^']*)'").Groups[1].Value, XmlDateTimeSerializationMode.Utc);
            string file = System.IO.Path.Combine(Environment.GetEnvironmentVariable("EVENT_LOG_DIR") ?? ".", eventQuery.Path.Replace("/", "%4") + ".xml");
            var events = (File.Exists(file) ? XDocument.Load(file).Descendants().Where(e => e.Name.LocalName == "Event") : Enumerable.Empty<XElement>())
                .Select(e => new EventRecord(e))
                .Where(e => e.ProviderName == provider && ids.Contains(e.Id) && e.TimeCreated.Value.ToUniversalTime() > after)
                .OrderBy(e => e.TimeCreated.Value);
            _events = (eventQuery.ReverseDirection ? events.Reverse() : events).GetEnumerator();
        }

        public EventRecord ReadEvent()
        {
            return _events.MoveNext() ? _events.Current : null;
        }

        public void Dispose()
        {
            _events.Dispose();
        }
    }

    public class EventRecord : IDisposable
    {
        private readonly XElement _event;

        internal EventRecord(XElement element)
        {
            _event = element;
            ProviderName = (string)Child(element, "System", "Provider").Attribute("Name");
            Id = (int)Child(element, "System", "EventID");
            TimeCreated = XmlConvert.ToDateTime((string)Child(element, "System", "TimeCreated").Attribute("SystemTime"), XmlDateTimeSerializationMode.Local);
            Properties = (Child(element, "EventData")?.Elements() ?? Enumerable.Empty<XElement>()).Select(d => new EventProperty((string)d)).ToList();
        }

        internal string ProviderName { get; }
        public int Id { get; }
        public DateTime? TimeCreated { get; }
        public IList<EventProperty> Properties { get; }

        /// <summary>
        /// The rendered message that an export with display information holds, else null.
        /// </summary>
        public string FormatDescription()
        {
            return (string)Child(_event, "RenderingInfo", "Message");
        }

        public void Dispose() { }

        private static XElement Child(XElement element, params string[] names)
        {
            foreach (string name in names)
            {
                element = element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            }
            return element;
        }
    }

    public class EventProperty
    {
        internal EventProperty(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
