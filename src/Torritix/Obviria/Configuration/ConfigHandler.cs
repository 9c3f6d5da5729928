using System;

namespace Torritix.Obviria.Configuration
{
    /// <summary>
    /// Reads the configuration values of one configured type.
    /// </summary>
    public class ConfigHandler
    {
        private readonly Type _type;

        internal ConfigHandler(Type type)
        {
            _type = type;
        }

        /// <summary>
        /// The value named key for the [SelectAll] member memberName, or defaultValue when it is
        /// absent.
        /// </summary>
        public T Get<T>(T defaultValue, string key, string memberName)
        {
            object value = ConfigManager.GetProvider(_type).GetValue(key);
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
