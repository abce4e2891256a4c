/*
 * Incomplete chart view for a patient, exported to MEF as non-shared and bound to its injected
 * view model. The Prism sort hint "002" places it before views with higher hints in its region.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("PatientIncompleteChartView"), PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("002")]
    public partial class PatientIncompleteChartView : UserControl
    {
        public PatientIncompleteChartView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientIncompleteChartViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
