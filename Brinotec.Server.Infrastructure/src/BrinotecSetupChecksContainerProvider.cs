/*
 * Hands out one open InterSystems Caché database connection per facility Id and caches it for
 * reuse. Instance lazily creates a single shared provider on first access. GetDataBaseConnection
 * builds the connection string from the facility's server, namespace, user, password and port,
 * opens the connection and stores it under the facility Id. Later calls for the same Id return the
 * stored connection.
 */
using System.Collections.Generic;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure.Core;

namespace Brinotec.Infrastructure
{
    public class BrinotecSetupChecksContainerProvider
    {
        /// <summary>
        /// Keyed by facility Id, and holds only connections whose Open call succeeded.
        /// </summary>
        private readonly Dictionary<string, CacheConnection> Connections = new Dictionary<string, CacheConnection>();

        private static BrinotecSetupChecksContainerProvider provider;

        public BrinotecSetupChecksContainerProvider()
        {
        }

        public static BrinotecSetupChecksContainerProvider Instance
        {
            get { return Provider; }
        }

        private static BrinotecSetupChecksContainerProvider Provider
        {
            get
            {
                return provider ?? (provider = new BrinotecSetupChecksContainerProvider());
            }
        }

        private CacheConnection Connection { get; set; }

        public CacheConnection GetDataBaseConnection(ServerConfiguration facility)
        {
            CacheConnection connection = null;

            if (!Connections.ContainsKey(facility.Id))
            {
                connection = new CacheConnection();
                var connectionString = string.Format("Server={0};Namespace={1};User ID={2};Password={3};Port={4}", facility.Server, facility.NameSpace, facility.UserName, facility.Password, facility.Port);
                connection.ConnectionString = connectionString;
                // A failed Open leaves the cache unchanged, so the next call for this Id builds
                // and tries a new connection.
                try { connection.Open(); Connections.Add(facility.Id, connection); } catch { }
            }
            else
            {
                connection = Connections[facility.Id];
            }

            return connection;
        }
    }
}
