/*
 * Code-behind for a MEF-exported user control whose write-only imported view model becomes its
 * DataContext; it declares no creation policy, so MEF's defaults decide instance sharing.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using System.Windows.Controls;
namespace Brinotec.Modules.Scheduling.Views
{
    [Export("AccessTypeMaintenanceItemView")]
    public partial class AccessTypeMaintenanceItemView : UserControl
    {
        public AccessTypeMaintenanceItemView()
        {
            InitializeComponent();
        }

        [Import]
        public AccessTypeMaintenanceItemViewModel ViewModel 
        { 
            set { DataContext = value; } 
        }
    }
}
