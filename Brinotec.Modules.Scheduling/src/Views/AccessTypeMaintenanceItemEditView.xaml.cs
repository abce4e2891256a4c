/*
 * Code-behind for a MEF-exported user control; each request gets a new instance, and MEF sets the
 * import after construction, so the XAML bindings resolve once the view model becomes DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Scheduling.ViewModels;
using System.Windows.Controls;
namespace Brinotec.Modules.Scheduling.Views
{
    [Export("AccessTypeMaintenanceItemEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AccessTypeMaintenanceItemEditView : UserControl
    {
        public AccessTypeMaintenanceItemEditView()
        {
            InitializeComponent();
        }

        [Import]
        public AccessTypeMaintenanceItemEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
