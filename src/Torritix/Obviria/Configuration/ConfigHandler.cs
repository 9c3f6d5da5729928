using System;
using Torritix.Obviria.Configuration.Provider;

namespace Torritix.Obviria.Configuration
{
    /// <summary>
    /// Reads the configuration values of one configured type.
    /// </summary>
    public class ConfigHandler
    {
        private readonly CacheProvider _provider;

        internal ConfigHandler(CacheProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// The value named key for the [SelectAll] member memberName, or defaultValue when it is
        /// absent.
        /// </summary>
        public T Get<T>(T defaultValue, string key, string memberName)
        {
            object value = _provider.GetValue(key);
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
