/*
 * Telerik window exported to MEF under a string contract with a fresh instance per import; the
 * injected view model becomes the binding source for the dialog's XAML.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("CancelAppointmentView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CancelAppointmentView : RadWindow
    {
        public CancelAppointmentView()
        {
            InitializeComponent();
        }

        [Import]
        public CancelAppointmentViewModel ViewModel
        {
            // Write-only, so the view model is reached afterwards only through DataContext.
            set { this.DataContext = value; }
        }
    }
}
