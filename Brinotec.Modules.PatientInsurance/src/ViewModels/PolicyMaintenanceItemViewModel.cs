/*
 * Marks a table-maintenance item view model for export through MEF (the
 * System.ComponentModel.Composition Export attribute). It overrides the division-change handler
 * with an empty body.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System.ComponentModel.Composition;

    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.ViewModel;

    [Export]
    public class PolicyMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        public PolicyMaintenanceItemViewModel()
        {        
        }

        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
        }
    }
}
