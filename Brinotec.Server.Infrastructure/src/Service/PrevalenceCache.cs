using System.Collections.Concurrent;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Keeps values for the life of the process, keyed by the value's type, the division and the
    /// key, so one key can hold one value of each type.
    /// </summary>
    public class PrevalenceCache : ILevel2Cache
    {
        private readonly ConcurrentDictionary<string, object> entries = new ConcurrentDictionary<string, object>();

        public void Add(string key, string division, object value)
        {
            // A null is not stored: Get keeps answering null and the next caller asks again.
            if (value == null) return;
            entries[MemCache.EntryKey(value.GetType(), key, division)] = value;
        }

        public T Get<T>(string key, string division) where T : class
        {
            object value;
            return entries.TryGetValue(MemCache.EntryKey(typeof(T), key, division), out value) ? value as T : null;
        }

        public void Remove<T>(string key, string division)
        {
            object value;
            entries.TryRemove(MemCache.EntryKey(typeof(T), key, division), out value);
        }

        public void ClearCache()
        {
            entries.Clear();
        }
    }
}
