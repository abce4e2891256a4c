/*
 * Wraps one NHibernate session with explicit transaction control: a transaction is begun, then
 * either ended or rolled back.
 */
using System.Data;
using NHibernate;

namespace Brinotec.Infrastructure.Core
{
    public interface IUnitOfWork
    {
        ISession Session { get; }
        void BeginTransaction();
        /// <summary>
        /// FlushMode.Commit is the default, which in NHibernate defers flushing pending changes
        /// until the transaction commits.
        /// </summary>
        void BeginTransaction(IsolationLevel isolationLevel, FlushMode flushMode = FlushMode.Commit);
        void EndTransaction();
        void RollbackTransaction();
    }
}
