// Stand-in for NHibernate.Caches.SysCache2's SysCacheProvider (not served): hands on to NHibernate's own in-memory cache.
using NHibernate.Cache;

namespace NHibernate.Caches.SysCache2
{
    /// <summary>
    /// The second-level cache provider named in the database configuration. The caching itself is
    /// NHibernate's in-process <see cref="HashtableCacheProvider"/> (one cache per region, region
    /// names carry the configured prefix).
    /// </summary>
    public class SysCacheProvider : HashtableCacheProvider
    {
    }
}
