/*
 * Hands out an NHibernate session factory chosen by a SessionFactoryContext value.
 */
using NHibernate;

namespace Brinotec.Infrastructure.Core
{
    public interface ISessionFactoryContainer
    {
        ISessionFactory GetSessionFactory(SessionFactoryContext context);
    }
}
