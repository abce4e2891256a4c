/*
 * Clears NHibernate second-level cache entries for each mapped entity whose class implements
 * IReferenceData or IMasterData. It walks all class metadata held by the session factory and
 * evicts each matching entity by its entity name. Entities that implement neither interface keep
 * their cached entries.
 */
using NHibernate;

namespace Brinotec.Common.Services
{
    public class Level2CacheService : ILevel2CacheService
    {
        private readonly ISessionFactory sessionFactory;

        public Level2CacheService(ISessionFactory sessionFactory)
        {
            this.sessionFactory = sessionFactory;
        }

        public void ClearCache()
        {
            foreach (var meta in sessionFactory.GetAllClassMetadata())
            {
                var mappedClass = meta.Value.MappedClass;
                var interfaces = mappedClass.GetInterfaces();

                foreach (var interfase in interfaces)
                {
                    if (interfase == typeof (IReferenceData) || interfase == typeof(IMasterData))
                    {
                        sessionFactory.EvictEntity(meta.Key);
                        // Stop at the first match so each entity is evicted only once.
                        break;
                    }
                }
            }
        }
    }
}
