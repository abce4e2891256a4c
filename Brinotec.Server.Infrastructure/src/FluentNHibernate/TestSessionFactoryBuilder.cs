/*
 * Builds a session factory for tests from the assemblies of the given types. It uses the same
 * conventions and setter rule as the production builder. Overrides and fluent mappings come from
 * those same assemblies, and hbm mappings from the assembly of SessionFactoryBuilder. Apart from
 * the static proxy factory it sets no properties, registers no post-update listener and leaves
 * repeated columns writable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Instances;
using FluentNHibernate.Mapping;
using NHibernate;
using NHibernate.Caches.SysCache2;
using NHibernate.Cfg;
using NHibernate.Event;
using NHibernate.Tool.hbm2ddl;
using Configuration = NHibernate.Cfg.Configuration;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class TestSessionFactoryBuilder
    {
        public TestSessionFactoryBuilder(IDatabaseConfigurer databaseConfig)
        {
            DatabaseConfigurer = databaseConfig;
        }

        private IDatabaseConfigurer DatabaseConfigurer { get; set; }

        public ISessionFactory GetSesionFactory(params Type[] assembliesOfType)
        {
            // Distinct means several types from one assembly map it only once. For example, Order
            // and Customer in the same assembly yield a single assembly.
            IEnumerable<Assembly> assemblies = assembliesOfType.Select(t => t.Assembly).Distinct();
            AutoPersistenceModel mapping = AutoMap
                .Assemblies(new AutoMappingConfiguration(), assemblies)
                .Conventions.Setup(c =>
                {
                    c.Add<PrimaryKeyConvention>();
                    c.Add<ClassConvention>();
                    c.Add<PropertyConvention>();
                    c.Add<ComponentConvention>();
                    c.Add<ForeignKeyConvention>();
                }
                )
                .OverrideAll(x => x.IgnoreProperties(y => !y.CanWrite));

            // Overrides come from the same assemblies that are auto-mapped, rather than from
            // separate Mappings assemblies.
            foreach (Assembly assembly in assemblies)
            {
                mapping.UseOverridesFromAssembly(assembly);
            }

            Configuration cfg = Fluently.Configure()
                .Database(DatabaseConfigurer.Database)
                .Mappings(m =>
                {
                    m.AutoMappings.Add(mapping);

                    foreach (Assembly assembly in assemblies)
                    {
                        m.FluentMappings.AddFromAssembly(assembly);
                    }

                    m.HbmMappings.AddFromAssemblyOf<SessionFactoryBuilder>();
                })
                .ExposeConfiguration(c=>c.SetProperty("proxyfactory.factory_class","NHibernate.Bytecode.StaticProxyFactoryFactory, NHibernate"))
                .BuildConfiguration();

            // Only load and save-update listeners are registered here.
            cfg.SetListener(ListenerType.PostLoad, new LifeCycleLoadEventListener());
            cfg.SetListener(ListenerType.SaveUpdate, new LifeCycleSaveOrUpdateEventListener());
            return cfg.BuildSessionFactory();
        }
    }
}
