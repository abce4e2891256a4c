/*
 * Read facade over NHibernate. Every method reads the unit of work's Session at call time, so it
 * always uses that unit of work's current session.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Brinotec.Common;
using Brinotec.Infrastructure.Core;
using NHibernate;
using NHibernate.Linq;

namespace Brinotec.Infrastructure.Repository
{
    /// <summary>
    /// Reads through the session of the request's unit of work, so queries see the changes made
    /// earlier in the same request.
    /// </summary>
    public class QueryRepository : IQueryRepository
    {
        private readonly IUnitOfWork unitOfWork;

        public QueryRepository(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public IQueryable<T> Query<T>()
        {
            return unitOfWork.Session.Query<T>();
        }

        public IQueryOver<T, T> QueryOver<T>() where T : class
        {
            return unitOfWork.Session.QueryOver<T>();
        }

        public IQueryOver<T, T> QueryOver<T>(Expression<Func<T>> alias) where T : class
        {
            return unitOfWork.Session.QueryOver(alias);
        }

        /// <summary>
        /// Get returns null when no row has the id, whereas Load returns a proxy that fails only
        /// when an uninitialised proxy is first used.
        /// </summary>
        public T GetById<T>(object id)
        {
            return unitOfWork.Session.Get<T>(id);
        }

        public T LoadById<T>(object id)
        {
            return unitOfWork.Session.Load<T>(id);
        }

        /// <summary>
        /// SaveOrUpdate inserts a transient object or reattaches a detached one for update. The SQL
        /// runs when the session flushes.
        /// </summary>
        public void SaveChanges(IMasterData md)
        {
            unitOfWork.Session.SaveOrUpdate(md);
        }
    }
}
