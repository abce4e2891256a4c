/*
 * Returns an NHibernate session factory for the server name passed in.
 */
using NHibernate;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public interface ISessionFactoryBuilder
    {
        ISessionFactory GetSesionFactory(string server);
    }
}
