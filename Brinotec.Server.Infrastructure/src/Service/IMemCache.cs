using System;

namespace Brinotec.Infrastructure.Service
{
    public interface IMemCache
    {
        void Add(string key, string division, object value);
        /// <summary>
        /// The sliding expiration resets each time the entry is read.
        /// </summary>
        void AddWithSlidingExpiration(string key, string division, object value, TimeSpan slidingExpiration);
        /// <summary>
        /// T is limited to reference types.
        /// </summary>
        T Get<T>(string key, string division) where T : class;
        void Remove<T>(string key, string division);
        /// <summary>
        /// Removes every entry of type T in the division that match accepts.
        /// </summary>
        void RemoveAll<T>(string division, Func<T, bool> match) where T : class;
    }
}
