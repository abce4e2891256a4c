// Stand-in for Prism 4's MefBootstrapper: builds the MEF container over the application's catalogs and Prism's own parts,
// sets up the service locator and region adapters, shows the shell with its regions and runs the module manager.
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// Subclasses create the shell and add their assemblies in ConfigureAggregateCatalog; Run does the rest in order.
    /// </summary>
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        public void Run()
        {
            this.Run(true);
        }

        /// <summary>
        /// Without the default configuration Prism's own parts are not added to the catalog: the subclass adds them.
        /// </summary>
        public virtual void Run(bool runWithDefaultConfiguration)
        {
            this.Logger = this.CreateLogger();
            this.ModuleCatalog = this.CreateModuleCatalog();
            this.ConfigureModuleCatalog();
            this.AggregateCatalog = this.CreateAggregateCatalog();
            this.ConfigureAggregateCatalog();
            if (runWithDefaultConfiguration)
            {
                this.RegisterDefaultTypes();
            }

            this.Container = this.CreateContainer();
            this.ConfigureContainer();
            this.ConfigureServiceLocator();
            this.ConfigureRegionAdapterMappings();

            this.Shell = this.CreateShell();
            if (this.Shell != null)
            {
                RegionManager.SetRegionManager(this.Shell, this.Container.GetExportedValue<IRegionManager>());
                RegionManager.UpdateRegions();
                this.InitializeShell();
            }

            this.InitializeModules();
            this.Logger.Log("Bootstrapper sequence completed", Category.Debug, Priority.Low);
        }

        protected virtual ILoggerFacade CreateLogger()
        {
            return new TraceLogger();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual AggregateCatalog CreateAggregateCatalog()
        {
            return new AggregateCatalog();
        }

        /// <summary>
        /// Subclasses add the catalogs of the application's assemblies here.
        /// </summary>
        protected virtual void ConfigureAggregateCatalog()
        {
        }

        /// <summary>
        /// Adds Prism's own parts: region manager, event aggregator, region adapter mappings and behavior factory, module
        /// manager and initializer.
        /// </summary>
        protected virtual void RegisterDefaultTypes()
        {
            this.AggregateCatalog.Catalogs.Add(new TypeCatalog(
                typeof(RegionManager),
                typeof(EventAggregator),
                typeof(RegionAdapterMappings),
                typeof(RegionBehaviorFactory),
                typeof(MefModuleManager),
                typeof(MefModuleInitializer)));
        }

        protected virtual CompositionContainer CreateContainer()
        {
            return new CompositionContainer(this.AggregateCatalog);
        }

        protected virtual void ConfigureContainer()
        {
            this.RegisterBootstrapperProvidedTypes();
        }

        /// <summary>
        /// Exports the module catalog, the aggregate catalog and the service locator, and the bootstrapper's logger unless
        /// the application exports a logger of its own, which then becomes the bootstrapper's.
        /// </summary>
        protected virtual void RegisterBootstrapperProvidedTypes()
        {
            var batch = new CompositionBatch();
            if (this.Container.GetExports<ILoggerFacade>().Any())
            {
                this.Logger = this.Container.GetExportedValue<ILoggerFacade>();
            }
            else
            {
                batch.AddExportedValue<ILoggerFacade>(this.Logger);
            }

            batch.AddExportedValue<IModuleCatalog>(this.ModuleCatalog);
            batch.AddExportedValue<AggregateCatalog>(this.AggregateCatalog);
            batch.AddExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(this.Container));
            this.Container.Compose(batch);
        }

        protected virtual void ConfigureServiceLocator()
        {
            var locator = this.Container.GetExportedValue<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Maps ContentControl, ItemsControl and TabControl to their adapters. A TabControlRegionAdapter exported by the
        /// application is used in place of the plain one. Subclasses add mappings for other controls.
        /// </summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = this.Container.GetExportedValue<RegionAdapterMappings>();
            var behaviorFactory = this.Container.GetExportedValue<IRegionBehaviorFactory>();
            mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(behaviorFactory));
            mappings.RegisterMapping(typeof(ItemsControl), new ItemsControlRegionAdapter(behaviorFactory));
            mappings.RegisterMapping(typeof(TabControl), this.Container.GetExportedValueOrDefault<TabControlRegionAdapter>() ?? new TabControlRegionAdapter(behaviorFactory));
            return mappings;
        }

        protected abstract DependencyObject CreateShell();

        /// <summary>
        /// Shows the shell; called after its regions are registered.
        /// </summary>
        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            this.Container.GetExportedValue<IModuleManager>().Run();
        }
    }
}
