/*
 * Wires NHibernate session-factory creation. ISessionFactory is obtained through
 * SessionFactoryProvider on each resolve. The mapping configurer and the session factory container
 * are single shared instances, while the database configurer and the builder are transient.
 */
using Brinotec.Infrastructure.Core;
using Ninject.Modules;
using Brinotec.Infrastructure.Ninject;
using Brinotec.Infrastructure.FluentNHibernate;
using NHibernate;


namespace Brinotec.Infrastructure.DI
{
    public class PersistenceModule : NinjectModule
    {
        public override void Load()
        {
            Kernel.Bind<IDatabaseConfigurer>().To<CacheDatabaseConfigurer>();
            Kernel.Bind<MappingConfigurer>().ToSelf().InSingletonScope();
            Kernel.Bind<ISessionFactoryBuilder>().To<SessionFactoryBuilder>();
            Bind<ISessionFactoryContainer>().To<DictionarySessionFactoryContainer>().InSingletonScope();
            Bind<ISessionFactory>().ToProvider<SessionFactoryProvider>();
        }
    }
}
