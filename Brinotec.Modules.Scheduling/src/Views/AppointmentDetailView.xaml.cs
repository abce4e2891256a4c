/*
 * Code-behind for the appointment popup window; MEF creates a separate instance per request and
 * injects the view model, and assigning it to DataContext drives the bindings declared in XAML.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;
using System.Windows;
namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// The view for the create/edit popup of appointments.
    /// </summary>
    [Export("AppointmentDetailView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AppointmentDetailView : RadWindow
    {
        public AppointmentDetailView()
        {
            InitializeComponent();
        }

        [Import]
        public AppointmentDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
