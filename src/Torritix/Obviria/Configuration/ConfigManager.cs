using System;
using System.Collections.Generic;
using Torritix.Obviria.Configuration.Provider;

namespace Torritix.Obviria.Configuration
{
    /// <summary>
    /// Keeps the configuration provider of each configured type.
    /// </summary>
    public static class ConfigManager
    {
        private static readonly Dictionary<Type, CacheProvider> _Providers = new Dictionary<Type, CacheProvider>();

        /// <summary>
        /// Configures type to read through provider; replace lets it override an earlier
        /// configuration of the same type.
        /// </summary>
        public static void Configure(Type type, CacheProvider provider, bool replace)
        {
            lock (_Providers)
            {
                if (replace || !_Providers.ContainsKey(type))
                {
                    _Providers[type] = provider;
                }
            }
        }

        /// <summary>
        /// The handler of type; it reads through the provider configured for type at the time of
        /// each read.
        /// </summary>
        public static ConfigHandler GetHandler(Type type)
        {
            return new ConfigHandler(type);
        }

        internal static CacheProvider GetProvider(Type type)
        {
            lock (_Providers)
            {
                return _Providers[type];
            }
        }
    }
}
