// Stand-in for Prism 4's MEF module manager and initializer: modules are the [ModuleExport] parts of the container; a module
// listed in the catalog whose assembly is not in the container yet has its assembly added to the aggregate catalog.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    [Export(typeof(IModuleManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefModuleManager : ModuleManager
    {
        [ImportingConstructor]
        public MefModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog, ILoggerFacade loggerFacade)
            : base(moduleInitializer, moduleCatalog, loggerFacade)
        {
        }

        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<IModule, IModuleExport>> ImportedModules { get; set; }

        [Import(AllowDefault = true)]
        public AggregateCatalog AggregateCatalog { get; set; }

        /// <summary>
        /// Adds the container's modules that the catalog does not list yet, then initializes the WhenAvailable ones.
        /// </summary>
        public override void Run()
        {
            foreach (var export in this.ImportedModules)
            {
                var metadata = export.Metadata;
                if (this.ModuleCatalog.Modules.All(m => m.ModuleName != metadata.ModuleName))
                {
                    var moduleInfo = new ModuleInfo(metadata.ModuleName, metadata.ModuleType.AssemblyQualifiedName)
                    {
                        InitializationMode = metadata.InitializationMode,
                        State = ModuleState.ReadyForInitialization
                    };
                    foreach (var dependency in metadata.DependsOnModuleNames ?? new string[0])
                    {
                        moduleInfo.DependsOn.Add(dependency);
                    }

                    this.ModuleCatalog.AddModule(moduleInfo);
                }
            }

            base.Run();
        }

        /// <summary>
        /// Puts the module's assembly into the container, so its [ModuleExport] and other parts can be composed.
        /// </summary>
        protected override void OnModuleAssemblyLoaded(ModuleInfo moduleInfo, Assembly assembly)
        {
            if (this.AggregateCatalog != null
                && this.ImportedModules.All(m => m.Metadata.ModuleName != moduleInfo.ModuleName)
                && !this.AggregateCatalog.Catalogs.OfType<AssemblyCatalog>().Any(c => c.Assembly == assembly))
            {
                this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(assembly));
            }

            base.OnModuleAssemblyLoaded(moduleInfo, assembly);
        }
    }

    /// <summary>
    /// Initializes a module by calling Initialize on the container's [ModuleExport] part of that module name.
    /// </summary>
    [Export(typeof(IModuleInitializer))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefModuleInitializer : IModuleInitializer
    {
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<IModule, IModuleExport>> ImportedModules { get; set; }

        public void Initialize(ModuleInfo moduleInfo)
        {
            var export = this.ImportedModules.FirstOrDefault(m => m.Metadata.ModuleName == moduleInfo.ModuleName);
            if (export == null)
            {
                throw new InvalidOperationException(string.Format("No [ModuleExport] part named {0} is in the container.", moduleInfo.ModuleName));
            }

            export.Value.Initialize();
        }
    }
}
