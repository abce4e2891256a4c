// Stand-in for the Caché dialect pack's CacheSQLStateConverter: turns database errors into NHibernate exceptions.
using System;
using System.Linq;
using NHibernate.Cache.Extensions.Exceptions;
using NHibernate.Exceptions;
using Npgsql;

namespace NHibernate.Cache.Extensions.Dialect
{
    /// <summary>
    /// A lock wait that timed out (55P03), a serialization failure (40001) or a deadlock (40P01) becomes a
    /// <see cref="RowLockingException"/>; any other error a <see cref="GenericADOException"/>.
    /// </summary>
    public class CacheSQLStateConverter : ISQLExceptionConverter
    {
        private static readonly string[] LockingStates = { "55P03", "40001", "40P01" };

        public Exception Convert(AdoExceptionContextInfo exceptionInfo)
        {
            for (var exception = exceptionInfo.SqlException; exception != null; exception = exception.InnerException)
            {
                var postgres = exception as PostgresException;
                if (postgres != null && LockingStates.Contains(postgres.SqlState))
                {
                    return new RowLockingException(exceptionInfo.Message, exceptionInfo.SqlException, exceptionInfo.Sql);
                }
            }

            return new GenericADOException(exceptionInfo.Message, exceptionInfo.SqlException, exceptionInfo.Sql);
        }
    }
}
