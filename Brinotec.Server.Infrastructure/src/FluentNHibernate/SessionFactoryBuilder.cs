/*
 * Builds an NHibernate session factory for one server. Entities are auto-mapped from the Shared
 * assemblies under the naming conventions. Overrides, hbm mappings and fluent mappings from the
 * Mappings assemblies then adjust or add to them, along with hbm mappings from this class's own
 * assembly. After the configuration is built, ReadOnlyRepeatedColumns adjusts the property flags.
 * Load, save-update and post-update listeners are then registered before the factory is created.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Cfg;
using NHibernate.Cfg;
using NHibernate.Caches.SysCache2;
using FluentNHibernate.Conventions.Instances;
using FluentNHibernate.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Infrastructure.Util;
using NHibernate;
using NHibernate.Event;
using NHibernate.Cache;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    /// <summary>
    /// Builds the production session factory from the Brinotec assemblies found in the bin folder.
    /// </summary>
    public class SessionFactoryBuilder : ISessionFactoryBuilder
    {

        public SessionFactoryBuilder(IDatabaseConfigurer databaseConfig, MappingConfigurer mapConfig)
        {
            DatabaseConfigurer = databaseConfig;
            MappingConfigurer = mapConfig;
        }

        private IDatabaseConfigurer DatabaseConfigurer { get; set; }

        private MappingConfigurer MappingConfigurer { get; set; }

        public ISessionFactory GetSesionFactory(string server)
        {
            // Only assemblies whose names start with Brinotec are scanned at all.
            List<System.Reflection.Assembly> assemblies = AssemblyLocator.GetBinFolderAssemblies().Where(x=>x.GetName().Name.StartsWith("Brinotec")).ToList();
            // Entities are auto-mapped only from Brinotec assemblies ending in Shared.
            var apiAssemblies = assemblies.Where(x=>x.GetName().Name.EndsWith("Shared"));
            // This list is materialized because it is enumerated twice: once for overrides and
            // again for hbm and fluent mappings.
            var mappingAssemblies = assemblies.Where(x => x.GetName().Name.EndsWith("Mappings")).ToList();
            
            // OverrideAll excludes every property without a setter, so get-only computed
            // properties are never mapped.
            var mapping = AutoMap
                .Assemblies(new AutoMappingConfiguration(), apiAssemblies)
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

            foreach (var assembly in mappingAssemblies)
            {
                // Override classes from the Mappings assemblies are applied on top of what the
                // conventions produce for the auto-mapped entities.
                mapping.UseOverridesFromAssembly(assembly);
            }

            // Statistics are turned on, and the cache region prefix is set to the server so each
            // server's cached data stays apart. SQL exceptions pass through the converter named
            // here, and proxies come from the static proxy factory.
            var cfg = Fluently.Configure()
                .Database(DatabaseConfigurer.Database)
                .Mappings(m =>
                {

                    m.AutoMappings.Add(mapping);
                    m.HbmMappings.AddFromAssemblyOf<SessionFactoryBuilder>();
                    foreach (var assembly in mappingAssemblies)
                    {
                        m.HbmMappings.AddFromAssembly(assembly);
                        m.FluentMappings.AddFromAssembly(assembly);
                    }

                })
                .ExposeConfiguration(c => c.SetProperty("generate_statistics", "true")
                                           .SetProperty("cache.region_prefix", server)
                                           .SetProperty("sql_exception_converter", "NHibernate.Cache.Extensions.Dialect.CacheSQLStateConverter, NHibernate.Cache.Extensions")
                                                  .SetProperty("proxyfactory.factory_class", "NHibernate.Bytecode.StaticProxyFactoryFactory, NHibernate"))
                .BuildConfiguration();
            // This must run after BuildConfiguration, because it reads the built class mappings.
            // It must also run before BuildSessionFactory, so the changed insert and update flags
            // take effect.
            ReadOnlyRepeatedColumns(cfg);

            cfg.SetListener(ListenerType.PostLoad, new LifeCycleLoadEventListener());
            cfg.SetListener(ListenerType.SaveUpdate, new LifeCycleSaveOrUpdateEventListener());
            cfg.SetListener(ListenerType.PostUpdate, new PostUpdateListener());
            // Listeners are set on the configuration before this call, so every session from this
            // factory uses them.
            return cfg.BuildSessionFactory();
        }

        /// <summary>
        /// Several classes map a property to the column of their id (a code table whose id is its
        /// code) or two properties to one column. NHibernate writes each column once, so a property
        /// that repeats a column already written only reads it.
        /// </summary>
        private static void ReadOnlyRepeatedColumns(Configuration cfg)
        {
            foreach (var classMapping in cfg.ClassMappings)
            {
                // The set starts with the id columns, upper-cased so that names differing only in
                // case count as one column. Example: an id on CODE and a property Code mapped to
                // code gives CODE twice, so that property becomes read-only.
                var written = new HashSet<string>(classMapping.Key.ColumnIterator.OfType<NHibernate.Mapping.Column>().Select(c => c.Name.ToUpperInvariant()));
                // Properties that are already neither insertable nor updateable are skipped and
                // add no columns. When two writable properties share column X, the first in
                // iterator order claims X and the second becomes read-only.
                foreach (var property in classMapping.PropertyIterator.Where(p => p.IsInsertable || p.IsUpdateable))
                {
                    var columns = property.ColumnIterator.OfType<NHibernate.Mapping.Column>().Select(c => c.Name.ToUpperInvariant()).ToList();
                    // A single shared column makes the whole property read-only, even when its
                    // other columns are not written by anything else.
                    if (columns.Any(written.Contains))
                    {
                        property.IsInsertable = false;
                        property.IsUpdateable = false;
                    }
                    else
                    {
                        // Only the columns of properties that stay writable are added to the set.
                        written.UnionWith(columns);
                    }
                }
            }
        }
    }
}
