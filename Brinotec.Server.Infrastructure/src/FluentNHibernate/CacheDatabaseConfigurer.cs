/*
 * Builds the connection setup for the server named in the request context. The server's
 * connection, pooling and log-file settings are fetched from the facility configuration service
 * each time Database is called. The second-level cache uses the SysCache2 provider with the server
 * name as its region prefix, which keeps cache regions of different servers apart. SQL logging is
 * on, and the default schema is BMW.
 */
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Service;
using NHibernate.Caches.SysCache2;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class CacheDatabaseConfigurer : IDatabaseConfigurer
    {
        public CacheDatabaseConfigurer(IFacilityConfigurationService facilityConfigurationService, RequestContext factoryContext)
        {
            FacilityConfigurationService = facilityConfigurationService;
            RequestContext = factoryContext;
        }

        private IFacilityConfigurationService FacilityConfigurationService
        {
            get;
            set;
        }

        private RequestContext RequestContext { get; set; }

        public IPersistenceConfigurer Database()
        {
            // The facility's NameSpace value becomes the database name of the connection string.
            ServerConfiguration facility = FacilityConfigurationService.Get(RequestContext.Server);
            return
                CacheConfiguration.Standard.ConnectionString(
                    c =>
                        c.Server(facility.Server)
                            .Database(facility.NameSpace)
                            .Username(facility.UserName)
                            .Password(facility.Password)
                            .Port(facility.Port)
                            .MinPool(facility.MinPool)
                            .MaxPool(facility.MaxPool)
                            .ConnectionLifeTime(facility.ConnectionLifeTime)
                            .LogFile(facility.LogFile))
                    .Cache(c => c.ProviderClass(typeof(SysCacheProvider).AssemblyQualifiedName).RegionPrefix(RequestContext.Server))
                    .ShowSql()
                    .DefaultSchema("BMW");
        }
    }
}
