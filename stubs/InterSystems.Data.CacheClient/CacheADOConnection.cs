// Stand-in for the Caché provider's CacheADOConnection: a connection to the PostgreSQL stand-in database through Npgsql.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace InterSystems.Data.CacheClient
{
    /// <summary>
    /// Takes a Caché connection string (Server, Namespace, User ID, Password, Port) and connects to the
    /// database named by Namespace on that server.
    /// </summary>
    public class CacheADOConnection : DbConnection
    {
        private string connectionString = string.Empty;

        internal NpgsqlConnection Inner { get; } = new NpgsqlConnection();

        /// <summary>The reader last opened on this connection; the next command closes it first.</summary>
        internal CacheDataReader OpenReader { get; set; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? string.Empty;
                Inner.ConnectionString = ToNpgsql(connectionString);
            }
        }

        public override string Database => Inner.Database;

        public override string DataSource => Inner.DataSource;

        /// <summary>
        /// ServerVersion gives the PostgreSQL server's version through Npgsql, where the Caché
        /// provider reports the Caché server's version.
        /// </summary>
        public override string ServerVersion => Inner.ServerVersion;

        public override ConnectionState State => Inner.State;

        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            Inner.Open();
        }

        public override void Close()
        {
            OpenReader = null;
            Inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new CacheTransaction(this, Inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new CacheCommand(string.Empty, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }

        internal void CloseOpenReader()
        {
            if (OpenReader != null && !OpenReader.IsClosed) OpenReader.Close();
            OpenReader = null;
        }

        private static string ToNpgsql(string cacheConnectionString)
        {
            var cache = new DbConnectionStringBuilder { ConnectionString = cacheConnectionString };
            var npgsql = new NpgsqlConnectionStringBuilder();
            foreach (string key in cache.Keys)
            {
                var value = Convert.ToString(cache[key]);
                switch (key.Replace(" ", string.Empty).ToLowerInvariant())
                {
                    case "server":
                        npgsql.Host = value;
                        break;
                    case "namespace":
                        npgsql.Database = value;
                        break;
                    case "userid":
                        npgsql.Username = value;
                        break;
                    case "password":
                        npgsql.Password = value;
                        break;
                    case "port":
                        npgsql.Port = int.Parse(value);
                        break;
                    default:
                        // In this stub any keyword other than these five throws ArgumentException,
                        // while the Caché provider also accepts options such as Pooling.
                        throw new ArgumentException("Unsupported connection string keyword: " + key);
                }
            }

            return npgsql.ConnectionString;
        }
    }
}
