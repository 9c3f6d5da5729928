using System;
using System.Collections.Generic;
using Torritix.Obviria.Configuration.Provider;

namespace Torritix.Obviria.Configuration
{
    /// <summary>
    /// Keeps the configuration handler of each configured type.
    /// </summary>
    public static class ConfigManager
    {
        private static readonly Dictionary<Type, ConfigHandler> _Handlers = new Dictionary<Type, ConfigHandler>();

        /// <summary>
        /// Configures type to read through provider; replace lets it override an earlier
        /// configuration of the same type.
        /// </summary>
        public static void Configure(Type type, CacheProvider provider, bool replace)
        {
            lock (_Handlers)
            {
                if (replace || !_Handlers.ContainsKey(type))
                {
                    _Handlers[type] = new ConfigHandler(provider);
                }
            }
        }

        /// <summary>
        /// The handler of type, or null when it is not configured.
        /// </summary>
        public static ConfigHandler GetHandler(Type type)
        {
            lock (_Handlers)
            {
                _Handlers.TryGetValue(type, out ConfigHandler handler);
                return handler;
            }
        }
    }
}
