// Stand-in for WMI's Win32_Service class, since Mono's System.Management only throws. A query
// SELECT <properties> FROM Win32_Service WHERE Name='<name>' is answered from the registry key
// HKLM\SYSTEM\CurrentControlSet\Services\<name>: one object whose properties are that key's values
// of the same names, DWORDs as uint; no key, no object.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex _ServiceQuery = new Regex(@"^SELECT (.+) FROM Win32_Service WHERE Name='([^']*)'$", RegexOptions.IgnoreCase);

        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            Match match = _ServiceQuery.Match(_query);
            if (!match.Success)
            {
                // Any other query throws here, whereas System.Management on Windows passes any WQL
                // query to WMI.
                throw new NotSupportedException("Only Win32_Service queries by Name are answered: " + _query);
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + match.Groups[2].Value))
            {
                if (key == null)
                {
                    return new ManagementObjectCollection();
                }
                var properties = new Dictionary<string, object>();
                foreach (string name in match.Groups[1].Value.Split(','))
                {
                    object value = key.GetValue(name.Trim());
                    properties[name.Trim()] = value is int dword ? unchecked((uint)dword) : value;
                }
                return new ManagementObjectCollection(new ManagementObject(properties));
            }
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly ManagementObject[] _objects;

        internal ManagementObjectCollection(params ManagementObject[] objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        public void Dispose() { }
    }

    public class ManagementObject : IDisposable
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName] => _properties[propertyName];

        public void Dispose() { }
    }
}
