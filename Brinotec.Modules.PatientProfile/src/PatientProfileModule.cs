/*
 * Registers a Prism module through MEF, which fills the imported properties. When Prism
 * initializes the module, it runs CreateMaps.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientProfile
{
    [ModuleExport(typeof(PatientProfileModule))]
    public partial class PatientProfileModule : IModule
    {
        public const string TableMaintenanceSection = "Registration";

        [Import]
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// AllowDefault leaves this null when no service is exported, and AllowRecomposition lets
        /// MEF replace it later, so callers must check for null each time.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        [Import]
        public System.ComponentModel.Composition.Hosting.CompositionContainer Container { get; set; }

        public void Initialize()
        {
            CreateMaps();
        }
    }
}
