/*
 * Answers key lookups from one dictionary guarded by a single lock, and on a miss falls back to
 * the storages array in order.
 */
using System.Collections.Generic;
using Torritix.Obviria.Configuration.Storage;

namespace Torritix.Obviria.Configuration.Provider
{
    /// <summary>
    /// Reads values from its storages in order and keeps those found; an absent value is read
    /// again next time.
    /// </summary>
    public class CacheProvider
    {
        private readonly RegistryStorage[] _storages;
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        public CacheProvider(RegistryStorage[] storages)
        {
            _storages = storages;
        }

        public object GetValue(string key)
        {
            // Storage reads happen inside the lock, so a concurrent caller for the same key waits
            // and then finds the first caller's cached value.
            lock (_cache)
            {
                if (_cache.TryGetValue(key, out object cached))
                {
                    return cached;
                }
                foreach (var storage in _storages)
                {
                    object value = storage.GetValue(key);
                    // An earlier storage with a value shadows every later one.
                    if (value != null)
                    {
                        _cache[key] = value;
                        return value;
                    }
                }
                return null;
            }
        }
    }
}
