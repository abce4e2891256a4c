/*
 * Check-out dialog window exported to MEF by name and created fresh per import; MEF sets the
 * injected view model as DataContext for the XAML bindings.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("CheckOutAppointmentView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CheckOutAppointmentView : RadWindow
    {
        public CheckOutAppointmentView()
        {
            InitializeComponent();
        }

        [Import]
        public CheckOutAppointmentViewModel ViewModel
        {
            // No getter, so the view model is reachable only via DataContext.
            set { this.DataContext = value; }
        }
    }
}
