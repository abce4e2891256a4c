// Stand-in for the Caché provider's CacheTransaction: a transaction on the PostgreSQL stand-in database.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace InterSystems.Data.CacheClient
{
    public class CacheTransaction : DbTransaction
    {
        private readonly CacheADOConnection connection;
        private readonly NpgsqlTransaction inner;

        internal CacheTransaction(CacheADOConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            this.inner = inner;
        }

        public override IsolationLevel IsolationLevel => inner.IsolationLevel;

        protected override DbConnection DbConnection => connection;

        public override void Commit()
        {
            connection.CloseOpenReader();
            inner.Commit();
        }

        public override void Rollback()
        {
            connection.CloseOpenReader();
            inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
