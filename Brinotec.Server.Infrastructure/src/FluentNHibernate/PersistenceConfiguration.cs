/*
 * Constructing an instance starts a Fluent NHibernate configuration using the database settings of
 * the given configurer.
 */
using FluentNHibernate;
using FluentNHibernate.Cfg;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class PersistenceConfiguration
    {
        public PersistenceConfiguration(IDatabaseConfigurer databaseConfigurer, INhibernateConfiguration nhibernateConfiguration)
        {
            Fluently.Configure()
                .Database(databaseConfigurer.Database);
        }
    }
}
