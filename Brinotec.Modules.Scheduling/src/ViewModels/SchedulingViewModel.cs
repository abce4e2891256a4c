/*
 * Hosts the main scheduling screen. When initialized, it fills five scheduler regions with their
 * views through the navigation context's region manager. It accepts every navigation request,
 * reuses itself as the navigation target, and selects the Scheduling navigation item on arrival.
 * Its shared scheduler state is injected by MEF and initialized as it is assigned.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Interactivity;
using Brinotec.Client.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.Scheduling.Model;

namespace Brinotec.Modules.Scheduling.ViewModels
{
	/// <summary>
	/// NonShared means each import of this view model gets a new instance.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class SchedulingViewModel : NavigationControlViewModel
    {
        private SchedulerStateViewModel state;

        public IRegionManager ClinicRegionManager { get; set; }

        [Import]
        public SchedulerStateViewModel State
        {
            get
            {
                return this.state;
            }
            set
            {
                // Initialize runs on the injected state before it is stored, so State is never
                // exposed uninitialized.
                value.Initialize();
                this.state = value;
            }
        }

        public override string ToString()
        {
            return "Clinic";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // The navigation context's region manager is kept so that the five region requests
            // below resolve against it.
            this.ClinicRegionManager = navigationContext.RegionManager;

            this.ClinicRegionManager.RequestNavigate("SchedulerLeftRegion", "ScheduleFilterView");
            this.ClinicRegionManager.RequestNavigate("SchedulerTopRegion", "ScheduleNavigationView");
            this.ClinicRegionManager.RequestNavigate("SchedulerGroupRegion", "SchedulerGroupView");
            this.ClinicRegionManager.RequestNavigate("SchedulerPanelRegion", "ResourceScheduleView");
            this.ClinicRegionManager.RequestNavigate("SchedulerRightRegion", "ClinicWaitingListView");
        }

        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Never vetoes navigation; the continuation always proceeds.
            continuationCallback(true);
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Calls the base handler first, then marks Scheduling as the selected navigation item.
            this.WorkspaceService.SelectNavigationItem("Scheduling", false);
        }
    }
}
