/*
 * View for a chart deficiency maintenance item that MEF exports by name; the view model injected
 * through the import becomes its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("ChartDeficiencyMaintenanceItemView")]
    public partial class ChartDeficiencyMaintenanceItemView : UserControl
    {
        public ChartDeficiencyMaintenanceItemView()
        {
            InitializeComponent();
        }

        [Import]
        public ChartDeficiencyMaintenanceItemViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
