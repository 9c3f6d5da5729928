using System.Collections.Generic;

namespace Torritix.Obviria.FrameworkCore.Storage
{
    /// <summary>
    /// Reads registry values by a path of hive abbreviation, key and value name.
    /// </summary>
    public static class Registry
    {
        private static readonly Dictionary<string, string> _Hives = new Dictionary<string, string>
        {
            { "HKLM", "HKEY_LOCAL_MACHINE" }
        };

        /// <summary>
        /// The value at path, such as HKLM\SOFTWARE\Key\Value, or defaultValue when the key or
        /// the value is absent.
        /// </summary>
        public static object GetValue(string path, object defaultValue)
        {
            int hiveEnd = path.IndexOf('\\');
            int nameStart = path.LastIndexOf('\\');
            string key = _Hives[path.Substring(0, hiveEnd)] + path.Substring(hiveEnd, nameStart - hiveEnd);
            return Microsoft.Win32.Registry.GetValue(key, path.Substring(nameStart + 1), defaultValue) ?? defaultValue;
        }
    }
}
