// Stand-in for the Caché provider's CacheCommand: runs Caché SQL on the PostgreSQL stand-in database.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace InterSystems.Data.CacheClient
{
    /// <summary>
    /// Runs a Caché SQL statement: the text goes through <see cref="CacheSql"/> and the parameters are bound
    /// to its "?" markers in the order they were added. Text values are sent untyped so the database reads
    /// them as it reads a literal, e.g. an IEN given as "7" compared with a numeric column.
    /// </summary>
    public class CacheCommand : DbCommand
    {
        private readonly CacheParameterCollection parameters = new CacheParameterCollection();

        public CacheCommand(string cmdText, CacheADOConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public new CacheADOConnection Connection { get; set; }

        public new CacheParameterCollection Parameters => parameters;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (CacheADOConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => parameters;

        protected override DbTransaction DbTransaction { get; set; }

        public new CacheDataReader ExecuteReader()
        {
            return (CacheDataReader)ExecuteDbDataReader(CommandBehavior.Default);
        }

        public override int ExecuteNonQuery()
        {
            using (var command = CreateNpgsqlCommand())
            {
                return command.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (var command = CreateNpgsqlCommand())
            {
                return command.ExecuteScalar();
            }
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new CacheParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var command = CreateNpgsqlCommand();
            var reader = new CacheDataReader(command, command.ExecuteReader(behavior));
            Connection.OpenReader = reader;
            return reader;
        }

        private static readonly NpgsqlDbType[] Numbers =
            { NpgsqlDbType.Smallint, NpgsqlDbType.Integer, NpgsqlDbType.Bigint, NpgsqlDbType.Numeric, NpgsqlDbType.Real, NpgsqlDbType.Double };

        private static bool IsNumber(string value)
        {
            return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        private NpgsqlCommand CreateNpgsqlCommand()
        {
            if (Connection == null) throw new InvalidOperationException("The command has no connection.");
            Connection.CloseOpenReader();

            var command = new NpgsqlCommand(CacheSql.Translate(CommandText, true), Connection.Inner)
            {
                CommandTimeout = CommandTimeout
            };

            for (var i = 0; i < parameters.Count; i++)
            {
                var value = parameters[i].Value ?? DBNull.Value;
                var parameter = new NpgsqlParameter("p" + i, value);
                if (value is string) parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
                command.Parameters.Add(parameter);
            }

            // Caché matches no row where an empty or non-numeric text is compared with a number; PostgreSQL refuses
            // such a text (22P02). It goes as null to each parameter the statement reads as a number.
            if (parameters.Cast<DbParameter>().Any(x => x.Value is string && !IsNumber((string)x.Value)))
            {
                var described = new NpgsqlCommand(command.CommandText, Connection.Inner);
                NpgsqlCommandBuilder.DeriveParameters(described);
                for (var i = 0; i < described.Parameters.Count && i < command.Parameters.Count; i++)
                {
                    var value = command.Parameters[i].Value as string;
                    if (value != null && !IsNumber(value) && Numbers.Contains(described.Parameters[i].NpgsqlDbType))
                        command.Parameters[i].Value = DBNull.Value;
                }
            }

            return command;
        }
    }
}
