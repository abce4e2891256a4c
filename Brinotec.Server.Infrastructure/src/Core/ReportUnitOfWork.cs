/*
 * Wraps one InterSystems Cache connection for report queries. The constructor only builds the
 * connection, and one of the StartSession methods must run before it is used: that method opens
 * the connection if needed and begins a read-uncommitted transaction, kept in the transaction
 * field. The facility and user name lookups run their scalar queries on that same connection and
 * transaction. Dispose closes the connection only after a session has been started.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using InterSystems.Data.CacheClient;

namespace Brinotec.Infrastructure.Core
{
    public class ReportUnitOfWork:IDisposable
    {
        private readonly string userId;
        private readonly ServerConfiguration serverConfiguration;
        /// <summary>
        /// Set by each StartSession call. Null means no session has begun yet, which LoadUserName
        /// and Dispose both test.
        /// </summary>
        private CacheTransaction transaction;

        public ReportUnitOfWork(string userId,ServerConfiguration serverConfiguration)
        {
            this.userId = userId;
            this.serverConfiguration = serverConfiguration;
            // Lazy, so the NEW_PERSON query runs only on the first read of UserName.Value, and it
            // opens a session at that point if none is active.
            this.UserName = new Lazy<string>(LoadUserName);
            Connection = GetDataBaseConnection();
        }

        private CacheConnection Connection { get; set; }

        public Lazy<string> UserName { get; set; } 

        public CacheConnection StartSession()
        {
            OpenConnection();
            // Each call begins a new transaction and overwrites this field, so commands created
            // afterwards are given the newest one.
            transaction = Connection.BeginTransaction(IsolationLevel.ReadUncommitted);
            return Connection;
        }

        public CacheConnection StartSessionWithSessionVariables(string facilityId)
        {
            OpenConnection();
            transaction = Connection.BeginTransaction(IsolationLevel.ReadUncommitted);
            // Runs after the transaction exists, so the stored procedure call executes inside it.
            SetSessionVariables(facilityId);
            return Connection;
        }

        private CacheConnection OpenConnection()
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
                return Connection;
            }

            return Connection;
        }

        private void SetSessionVariables(string facilityId)
        {
            var query = new StringBuilder();
            query.Append("call BMW_BSF_SP.Core_SetSessionVariablesQ(?,?)");
            var cmd = new CacheDataAdapter(query.ToString(), Connection)
            {
                SelectCommand = {Transaction = transaction}
            };

            // Added in the order of the two ? placeholders: userId first, then facilityId.
            AddParameter(cmd.SelectCommand, "userId", userId);
            AddParameter(cmd.SelectCommand, "facilityId", facilityId);
            cmd.SelectCommand.ExecuteScalar();
        }


        private CacheConnection GetDataBaseConnection()
        {
            var conn = new CacheConnection();
            // Builds the string from ServerConfiguration's server, namespace, credentials and
            // port. The connection is not opened here.
            var dataBaseConnectionString = string.Format("Server={0};Namespace={1};User ID={2};Password={3};Port={4}", serverConfiguration.Server, serverConfiguration.NameSpace,
                                                   serverConfiguration.UserName, serverConfiguration.Password, serverConfiguration.Port);

            conn.ConnectionString = dataBaseConnectionString;
            return conn;
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // A null value is sent as DBNull.Value so that the provider passes a database NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }



        public string LoadFacilityName(string facilityId)
        {
            // Starts a session on every call, which begins a new transaction even when one is
            // already active.
            StartSession();

            var query = new StringBuilder();
            query.Append("select Name from BMW.INSTITUTION where IEN = ?");
            var cmd = new CacheDataAdapter(query.ToString(), Connection)
            {
                SelectCommand = { Transaction = transaction }
            };

            AddParameter(cmd.SelectCommand, "facilityId", facilityId);
            // The id is expected to match an INSTITUTION row, since the scalar result is converted
            // with ToString directly.
            return cmd.SelectCommand.ExecuteScalar().ToString();
        }

        public string LoadUserName()
        {
            if (transaction == null)
            {
                StartSession();
            }

            var query = new StringBuilder();
            query.Append("select Name from BMW.NEW_PERSON where IEN = ?");
            var cmd = new CacheDataAdapter(query.ToString(), Connection)
            {
                SelectCommand = { Transaction = transaction }
            };

            AddParameter(cmd.SelectCommand, "userId", userId);
            return cmd.SelectCommand.ExecuteScalar().ToString();
        }


        public void Dispose()
        {
            // Closes only when a session was started and the connection is still open; otherwise
            // nothing happens.
            if (transaction != null && Connection != null && Connection.State == ConnectionState.Open)
            {
                Connection.Close();
            }
        }

    }
}
