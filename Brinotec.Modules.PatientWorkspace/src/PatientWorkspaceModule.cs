/*
 * Prism module, exported through MEF, that wires the patient workspace into the shell. Initialize
 * runs once the imports are set. It subscribes to workspace loading events and registers an
 * AutoMapper map from the quick-register view model to the QuickRegisterPatient message. Each
 * workspace loading event afterwards navigates the application header region to the patient search
 * header view.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using AutoMapper;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using ModuleExportAttribute = Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Brinotec.Modules.PatientWorkspace.Views;

namespace Brinotec.Modules.PatientWorkspace
{
    [ModuleExport(typeof(PatientWorkspaceModule))]
    public class PatientWorkspaceModule : IModule
    {
        [Import]
        public IEventAggregator EventAggregator { get; set; }

        [Import]
        public CompositionContainer Container { get; set; }
        [Import]
        public IRegionManager RegionManager;

        public void Initialize()
        {
            EventAggregator.Subscribe<WorkspaceLoadingEvent>(OnWorkspaceLoadingEvent);
            // DivisionId is not copied by name. It is filled from the ID of the current division
            // in the view model's app context, converted to a string.
            Mapper.CreateMap<QuickRegisterPatientViewModel, QuickRegisterPatient>()
                .ForMember(d => d.DivisionId, m => m.MapFrom(s => s.AppContext.CurrentDivision.ID.ToString()));
        }

        public void OnWorkspaceLoadingEvent(WorkspaceLoadingEvent workspaceLoadingEvent)
        {
            // The view name must match the Export contract name on PatientSearchHeaderView.
            RegionManager.RequestNavigate("ApplicationHeaderRegion", "PatientSearchHeaderView");
        }

    }
}
