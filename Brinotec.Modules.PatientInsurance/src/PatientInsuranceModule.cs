/*
 * A Prism module that MEF discovers through its export; its Initialize runs CreateMaps and then
 * AutoMapperRegister, after the container has injected the event aggregator, workspace service and
 * container imports.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.PatientInsurance.Views;

namespace Brinotec.Modules.PatientInsurance
{
    [ModuleExport(typeof(PatientInsuranceModule))]
    public partial class PatientInsuranceModule : IModule
    {
        public const string TableMaintenanceSection = "Registration";

        [Import]
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// AllowDefault leaves this null when no service is exported, and recomposition may replace
        /// it later.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        [Import]
        public CompositionContainer Container { get; set; }

        public void Initialize()
        {
            CreateMaps();
            AutoMapperRegister();
        }

    }
}
