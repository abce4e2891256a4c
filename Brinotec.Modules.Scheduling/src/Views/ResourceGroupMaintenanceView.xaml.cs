/*
 * Code-behind for an exported user control, with no creation policy set, that shows whatever view
 * model MEF imports by making it the DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using System.Windows.Controls;
namespace Brinotec.Modules.Scheduling.Views
{
    [Export("ResourceGroupMaintenanceView")]
    public partial class ResourceGroupMaintenanceView : UserControl
    {
        public ResourceGroupMaintenanceView()
        {
            InitializeComponent();
        }

        [Import]
        public ResourceGroupMaintenanceViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
