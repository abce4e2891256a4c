/*
 * Hosts the patient record flag use case. Initialize keeps the navigation context's region manager
 * and navigates its use-case region to PatientFlagsView for the current patient.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Modules.PatientProfile.Views;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PatientRecordFlagViewModel : PatientScopedViewModel
    {
        public IRegionManager PatientRecordFlagRegionManager { get; set; }

        public override string ToString()
        {
            return "Record Flags";
        }

        /// <summary>
        /// Returning true lets navigation reuse this instance for every request, whatever
        /// parameters it carries.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // The navigation context's region manager is stored and used, so the flags view is
            // placed in whatever region scope this view was navigated through.
            PatientRecordFlagRegionManager = navigationContext.RegionManager;
            PatientRecordFlagRegionManager.RequestNavigate("PatientRecordFlagUseCaseRegion", string.Format("PatientFlagsView?PatientId={0}", this.PatientId));
        }
    }
}
