using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using AutoMapper;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Modules.Adt.Shared;

namespace Brinotec.Modules.Adt
{
    [ModuleExport(typeof(AdtModule))]
    public partial class AdtModule : IModule
    {
        /// <summary>
        /// A const value is copied into each assembly that references it at build time, so changing
        /// it requires rebuilding those assemblies.
        /// </summary>
        public const string TableMaintenanceSection = "ADT";
        /// <summary>
        /// MEF sets this property when it composes the module; it stays null if the class is
        /// created outside composition.
        /// </summary>
        [Import]
        public IEventAggregator EventAggregator { get; set; }

        [Import]
        public CompositionContainer Container { get; set; }
       

        /// <summary>
        /// Prism calls this once while loading the module.
        /// </summary>
        public void Initialize()
        {
            CreateMaps();
       }

     
    }
}
