/*
 * Telerik window exported to MEF by contract name, created anew for each import, whose bindings
 * resolve against the view model MEF injects.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("CheckInAppointmentView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CheckInAppointmentView : RadWindow
    {
        public CheckInAppointmentView()
        {
            InitializeComponent();
        }

        [Import]
        public CheckInAppointmentViewModel ViewModel
        {
            // Write-only, so code reads the view model back only through DataContext.
            set { this.DataContext = value; }
        }
    }
}
