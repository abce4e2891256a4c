using System;
using System.Linq;
using System.Runtime.Caching;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Keeps values in memory, keyed by the value's type, the division and the key; an entry added
    /// with a sliding expiration is dropped once it has not been read for that long.
    /// </summary>
    public class MemCache : IMemCache
    {
        private readonly MemoryCache cache = new MemoryCache("Brinotec");

        public void Add(string key, string division, object value)
        {
            if (value == null) return;
            cache.Set(EntryKey(value.GetType(), key, division), value, ObjectCache.InfiniteAbsoluteExpiration);
        }

        public void AddWithSlidingExpiration(string key, string division, object value, TimeSpan slidingExpiration)
        {
            if (value == null) return;
            cache.Set(EntryKey(value.GetType(), key, division), value, new CacheItemPolicy { SlidingExpiration = slidingExpiration });
        }

        public T Get<T>(string key, string division) where T : class
        {
            return cache.Get(EntryKey(typeof(T), key, division)) as T;
        }

        public void Remove<T>(string key, string division)
        {
            cache.Remove(EntryKey(typeof(T), key, division));
        }

        public void RemoveAll<T>(string division, Func<T, bool> match) where T : class
        {
            var prefix = EntryKey(typeof(T), string.Empty, division);
            foreach (var entry in cache.Where(x => x.Key.StartsWith(prefix) && x.Value is T && match((T) x.Value)).ToList())
            {
                cache.Remove(entry.Key);
            }
        }

        internal static string EntryKey(Type type, string key, string division)
        {
            return type.FullName + "|" + division + "|" + key;
        }
    }
}
