// Stand-in for the Caché dialect pack's FluentNHibernate configuration: PostgreSQL dialect and the Npgsql-based CacheDriver.
using System;
using System.Collections.Generic;
using NHibernate.Cache.Extensions.Driver;
using NHibernate.Dialect;
using Npgsql;

namespace FluentNHibernate.Cfg.Db
{
    public class CacheConfiguration : PersistenceConfiguration<CacheConfiguration, CacheConnectionStringBuilder>
    {
        protected CacheConfiguration()
        {
            Driver<CacheDriver>();
        }

        public static CacheConfiguration Standard => new CacheConfiguration().Dialect<PostgreSQL83Dialect>();

        /// <summary>Sets the connection; a log file, when given, receives every statement the driver sends.</summary>
        public new CacheConfiguration ConnectionString(Action<CacheConnectionStringBuilder> connectionStringExpression)
        {
            var builder = new CacheConnectionStringBuilder();
            connectionStringExpression(builder);
            if (!string.IsNullOrEmpty(builder.LogFileName)) Raw(CacheDriver.LogFileKey, builder.LogFileName);
            return base.ConnectionString(builder.Build());
        }

        /// <summary>Second-level cache settings, as FluentConfiguration.Cache takes them.</summary>
        public CacheConfiguration Cache(Action<CacheSettingsBuilder> cacheExpression)
        {
            var settings = new CacheSettings();
            cacheExpression(settings);
            foreach (var setting in settings.Settings()) Raw(setting.Key, setting.Value);
            return this;
        }

        private class CacheSettings : CacheSettingsBuilder
        {
            public IDictionary<string, string> Settings() => Create();
        }
    }

    /// <summary>The Caché connection settings, written as an Npgsql connection string.</summary>
    public class CacheConnectionStringBuilder : ConnectionStringBuilder
    {
        private readonly NpgsqlConnectionStringBuilder npgsql = new NpgsqlConnectionStringBuilder();

        internal string LogFileName { get; private set; }

        public CacheConnectionStringBuilder Server(string server) => Set(() => npgsql.Host = server);

        public CacheConnectionStringBuilder Database(string database) => Set(() => npgsql.Database = database);

        public CacheConnectionStringBuilder Username(string username) => Set(() => npgsql.Username = username);

        public CacheConnectionStringBuilder Password(string password) => Set(() => npgsql.Password = password);

        public CacheConnectionStringBuilder Port(int port) => Set(() => npgsql.Port = port);

        /// <summary>0 leaves the pool's default.</summary>
        public CacheConnectionStringBuilder MinPool(int size) => Set(() => { if (size > 0) npgsql.MinPoolSize = size; });

        /// <summary>0 leaves the pool's default.</summary>
        public CacheConnectionStringBuilder MaxPool(int size) => Set(() => { if (size > 0) npgsql.MaxPoolSize = size; });

        /// <summary>Seconds a pooled connection is kept unused before it is closed; 0 leaves the default.</summary>
        public CacheConnectionStringBuilder ConnectionLifeTime(int seconds) => Set(() => { if (seconds > 0) npgsql.ConnectionIdleLifetime = seconds; });

        public CacheConnectionStringBuilder LogFile(string path) => Set(() => LogFileName = path);

        internal string Build() => npgsql.ConnectionString;

        protected override string Create()
        {
            var connectionString = base.Create();
            return string.IsNullOrEmpty(connectionString) ? Build() : connectionString;
        }

        private CacheConnectionStringBuilder Set(Action change)
        {
            change();
            IsDirty = true;
            return this;
        }
    }
}
