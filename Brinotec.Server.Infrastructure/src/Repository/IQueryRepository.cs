/*
 * Read-side access over NHibernate: LINQ queries, QueryOver queries with or without an alias
 * expression, single-entity get and load by id, and saving of master data through IMasterData.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Brinotec.Common;
using NHibernate;

namespace Brinotec.Infrastructure.Repository
{
    public interface IQueryRepository
    {
        IQueryable<T> Query<T>();
        IQueryOver<T, T> QueryOver<T>() where T : class;
        IQueryOver<T, T> QueryOver<T>(Expression<Func<T>> alias) where T : class;
        T GetById<T>(object id);
        T LoadById<T>(object id);
        void SaveChanges(IMasterData md);
    }

}
