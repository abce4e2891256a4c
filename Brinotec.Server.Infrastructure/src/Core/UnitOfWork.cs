/*
 * Opens one NHibernate session when constructed, flushing only at commit, and runs one transaction
 * at a time on it. BeginTransaction starts a transaction, ReadCommitted by default or with a
 * chosen isolation and flush mode. When the request has a user, it also passes this unit of work,
 * the user id and the facility to the session-variables service. EndTransaction commits and then
 * closes the session, and rolls back before rethrowing if the commit fails. Dispose rolls back any
 * active uncommitted transaction and closes a still-open session, whether or not EndTransaction
 * ran.
 */
using System;
using System.Data;
using System.Globalization;
using NHibernate;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Infrastructure.Core
{
    /// <summary>
    /// The request's session and transaction; the request scope disposes it at the end of the request.
    /// </summary>
    public class UnitOfWork : IUnitOfWork, IDisposable
    {
        private readonly RequestContext context;
        private readonly ISessionVariablesService sessionVariables;
        /// <summary>
        /// Null until a BeginTransaction overload runs; each call replaces it.
        /// </summary>
        private ITransaction transaction;

        public UnitOfWork(ISessionFactory sessionFactory, RequestContext context, ISessionVariablesService sessionVariables)
        {
            // create new nhibernate session
            SessionFactory = sessionFactory;
            Session = SessionFactory.OpenSession();
            // Changes are written when the transaction commits; the FlushMode setter and the
            // second BeginTransaction overload can change this.
            Session.FlushMode = FlushMode.Commit;
            this.context = context;
            this.sessionVariables = sessionVariables;
        }

        public void RollbackTransaction()
        {
            // a commit that failed in the database has already ended the transaction
            if (transaction.IsActive)
            {
                transaction.Rollback();
            }

            // The session is never reopened, so this unit of work cannot run another transaction.
            if (Session.IsOpen)
            {
                Session.Close();
            }
        }

        public FlushMode FlushMode
        {
            set { Session.FlushMode = value; }
        }

        public ISession Session { get; private set; }

        public void SetSessionVariable()
        {
            // With no user, nothing is set; invariant culture keeps the id text the same whatever
            // the thread culture.
            if (context.User != null)
            {
                this.sessionVariables.SetSessionVariables(
                    this,
                    context.User.Value.ToString(CultureInfo.InvariantCulture),
                    context.Facility);
            }
        }

        protected ISessionFactory SessionFactory { get; set; }

        public void BeginTransaction()
        {
            transaction = Session.BeginTransaction(IsolationLevel.ReadCommitted);
            // Runs only after the transaction exists, so the service receives this unit of work
            // with a transaction already open.
            if (context.User != null)
            {
                this.sessionVariables.SetSessionVariables(
                    this,
                    context.User.Value.ToString(CultureInfo.InvariantCulture),
                    context.Facility);
            }
        }

        public void BeginTransaction(IsolationLevel isolationLevel, FlushMode flushMode = FlushMode.Commit)
        {
            // Set before the transaction starts; nothing resets it afterwards.
            Session.FlushMode = flushMode;
            transaction = Session.BeginTransaction(isolationLevel);
            if (context.User != null)
            {
                this.sessionVariables.SetSessionVariables(
                    this,
                    context.User.Value.ToString(CultureInfo.InvariantCulture),
                    context.Facility);
            }
        }

        public void EndTransaction()
        {
            // commit transaction; a commit that fails (its flush or the database) is rolled back, so no lock outlives it
            try
            {
                transaction.Commit();
            }
            catch
            {
                RollbackTransaction();
                throw;
            }

            // Reached only after a successful commit; on failure, RollbackTransaction has already
            // closed the session.
            Session.Close();
        }

        public void Dispose()
        {
            try
            {
                // The null check covers Dispose with no BeginTransaction, and WasCommitted skips
                // rolling back a committed transaction.
                if (transaction != null && transaction.IsActive)
                {
                    if (!transaction.WasCommitted)
                    {
                        transaction.Rollback();
                    }
                }
            }
            finally
            {
                // closing the session also rolls back a transaction whose commit failed
                if (Session.IsOpen)
                {
                    // Runs even if Rollback throws.
                    Session.Close();
                }
            }
        }
    }
}
