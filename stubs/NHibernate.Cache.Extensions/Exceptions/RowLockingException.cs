// Stand-in for the Caché dialect pack's RowLockingException: a row that stayed locked by another transaction.
using System;

namespace NHibernate.Cache.Extensions.Exceptions
{
    [Serializable]
    public class RowLockingException : ADOException
    {
        public RowLockingException(string message, Exception innerException, string sql)
            : base(message, innerException, sql)
        {
        }
    }
}
