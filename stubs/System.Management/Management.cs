// Stand-in for WMI's Win32_Service class, since Mono's System.Management only throws. A query
// SELECT <properties> FROM Win32_Service WHERE Name='<name>' is answered from the registry key
// HKLM\SYSTEM\CurrentControlSet\Services\<name>: one object whose properties are that key's values
// of the same names, DWORDs as uint; no key, no object.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private static readonly Regex _ServiceQuery = new Regex(@"^SELECT (.+) FROM Win32_Service WHERE Name='([^']*)'$", RegexOptions.IgnoreCase);

        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public ManagementObject[] Get()
        {
            Match match = _ServiceQuery.Match(_query);
            if (!match.Success)
            {
                throw new NotSupportedException("Only Win32_Service queries by Name are answered: " + _query);
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + match.Groups[2].Value))
            {
                if (key == null)
                {
                    return new ManagementObject[0];
                }
                var properties = new Dictionary<string, object>();
                foreach (string name in match.Groups[1].Value.Split(','))
                {
                    object value = key.GetValue(name.Trim());
                    properties[name.Trim()] = value is int dword ? unchecked((uint)dword) : value;
                }
                return new[] { new ManagementObject(properties) };
            }
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName] => _properties[propertyName];
    }
}
