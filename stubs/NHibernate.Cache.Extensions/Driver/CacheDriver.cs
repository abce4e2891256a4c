// Stand-in for the Caché dialect pack's driver: NHibernate's Npgsql driver, sending the SQL and values as Caché took them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using InterSystems.Data.CacheClient;
using NHibernate.Driver;
using NHibernate.SqlCommand;
using NHibernate.SqlTypes;
using Npgsql;
using NpgsqlTypes;

namespace NHibernate.Cache.Extensions.Driver
{
    /// <summary>
    /// Text values go untyped, so the database reads them as it reads a literal (an IEN held as a string is
    /// compared with a numeric column as Caché did). The Caché SQL that mappings carry in formulas and named
    /// queries (TOP n, first row of a scalar subquery, derived tables without an alias, call) is rewritten.
    /// </summary>
    public class CacheDriver : NpgsqlDriver
    {
        /// <summary>Setting that names the file receiving every statement sent (Facilities.xml LogFile).</summary>
        public const string LogFileKey = "cache.log_file";

        private static readonly object LogLock = new object();
        private string logFile;

        public override void Configure(IDictionary<string, string> settings)
        {
            base.Configure(settings);
            settings.TryGetValue(LogFileKey, out logFile);
        }

        public override DbCommand GenerateCommand(CommandType type, SqlString sqlString, SqlType[] parameterTypes)
        {
            var command = base.GenerateCommand(type, sqlString, parameterTypes);
            command.CommandText = CacheSql.Translate(command.CommandText, false);
            if (!string.IsNullOrEmpty(logFile))
            {
                lock (LogLock) File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + command.CommandText + Environment.NewLine);
            }

            return command;
        }

        protected override void InitializeParameter(DbParameter dbParam, string name, SqlType sqlType)
        {
            base.InitializeParameter(dbParam, name, sqlType);
            switch (sqlType.DbType)
            {
                case DbType.String:
                case DbType.AnsiString:
                case DbType.StringFixedLength:
                case DbType.AnsiStringFixedLength:
                    ((NpgsqlParameter)dbParam).NpgsqlDbType = NpgsqlDbType.Unknown;
                    break;
            }
        }
    }
}
