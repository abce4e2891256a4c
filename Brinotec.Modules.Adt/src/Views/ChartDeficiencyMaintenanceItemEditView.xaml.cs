/*
 * Editor view for a chart deficiency maintenance item, exported to MEF as non-shared. Each request
 * builds a fresh view with its own imported view model as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("ChartDeficiencyMaintenanceItemEditView"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ChartDeficiencyMaintenanceItemEditView : UserControl
    {
        public ChartDeficiencyMaintenanceItemEditView()
        {
            InitializeComponent();
        }

        [Import]
        public ChartDeficiencyMaintenanceItemEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
