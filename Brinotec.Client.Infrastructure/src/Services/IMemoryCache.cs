/*
 * Key-value cache whose entries may carry an optional lifetime; Remove returns a bool, unlike
 * IPersistantCache.Remove.
 */
using System;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IMemoryCache
    {
        void Add(string key, object value, TimeSpan? validDuration = null);
        bool Contains(string key);
        object Get(string key);
        T Get<T>(string key) where T : class;
        bool Remove(string key);
    }
}
