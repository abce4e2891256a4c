/*
 * Fills the patient ADT region during initialization. It requests the incomplete-chart view only
 * when the action catalog allows it, then requests the movements view. Both navigations pass the
 * patient ID as a query parameter.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System.ComponentModel.Composition;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure.ViewModel;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientAdtViewModel : PatientScopedViewModel
    {
        public override void Initialize(NavigationContext navigationContext)
        {
            if (this.ActionCatalog.CanExecute("CanViewModifyIncompleteChart"))
            {
                this.PatientRegionManager.RequestNavigate("PatientAdtRegion", "PatientIncompleteChartView?PatientId=" + this.PatientId);
            }
            // This runs whether or not the permission check passed, so the movements view is
            // requested every time.
            this.PatientRegionManager.RequestNavigate("PatientAdtRegion", "PatientMovementsView?PatientId=" + this.PatientId);
        }

        public override string ToString()
        {
            return "ADT";
        }

        public override bool TrackPageView()
        {
            return false;
        }
    }
}
