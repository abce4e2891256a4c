/*
 * Supplies the Fluent NHibernate persistence configurer that selects and configures the database.
 */
using FluentNHibernate.Cfg.Db;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public interface IDatabaseConfigurer
    {
        IPersistenceConfigurer Database();
    }
}
