using System.Configuration;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate.Caches.SysCache2;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    /// <summary>
    /// Fixed connection to a test namespace on the server the TestDatabaseServer setting names; no
    /// second-level cache is configured here.
    /// </summary>
    public class TestDatabaseConfigurer : IDatabaseConfigurer
    {
        public IPersistenceConfigurer Database()
        {
            return
                CacheConfiguration.Standard.ConnectionString(
                    c => c.Server(ConfigurationManager.AppSettings["TestDatabaseServer"]).Database("TESTNS").Username("sa").Password("<password>").Port(1972))
                    .DefaultSchema("BMW")
                    .ShowSql();
        }
    }
}
