using System.Data;
using System.Globalization;
using NHibernate;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Infrastructure.Core
{
    public class UnitOfWork : IUnitOfWork
    {
        private readonly RequestContext context;
        private readonly ISessionVariablesService sessionVariables;
        private ITransaction transaction;

        public UnitOfWork(ISessionFactory sessionFactory, RequestContext context, ISessionVariablesService sessionVariables)
        {
            // create new nhibernate session
            SessionFactory = sessionFactory;
            Session = SessionFactory.OpenSession();
            Session.FlushMode = FlushMode.Commit;
            this.context = context;
            this.sessionVariables = sessionVariables;
        }

        public void RollbackTransaction()
        {
            transaction.Rollback();
            Session.Close();
        }

        public FlushMode FlushMode
        {
            set { Session.FlushMode = value; }
        }

        public ISession Session { get; private set; }

        public void SetSessionVariable()
        {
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
            // commit transaction
            transaction.Commit();
            Session.Close();
        }

        public void Dispose()
        {
            if (transaction != null && transaction.IsActive)
            {
                if (!transaction.WasCommitted)
                {
                    transaction.Commit();
                }
            }

            if (Session.IsOpen)
            {
                Session.Close();
            }
        }
    }
}
