namespace Brinotec.Client.Infrastructure.Services
{
    /// <summary>
    /// Unlike IMemoryCache, Add takes no expiry and Remove returns no result.
    /// </summary>
    public interface IPersistantCache
    {
        void Add(string key, object value);
        bool Contains(string key);
        T Get<T>(string key) where T : class;
        void Remove(string key);
    }
}
