/*
 * Declares a class whose only member is a private NHibernate session factory field.
 */
using NHibernate;

namespace Brinotec.Infrastructure.Tests
{
    public class TestSesionFacory
    {
        private ISessionFactory sessionFactory;
    }
}
