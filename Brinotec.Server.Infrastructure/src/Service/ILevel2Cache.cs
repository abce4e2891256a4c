/*
 * Cache keyed by a key within a division; Get is restricted to reference types, and ClearCache
 * empties the cache.
 */
namespace Brinotec.Infrastructure.Service
{
    public interface ILevel2Cache
    {
        void Add(string key, string division, object value);
        T Get<T>(string key, string division) where T : class;
        void Remove<T>(string key, string division);
        void ClearCache();
    }
}
