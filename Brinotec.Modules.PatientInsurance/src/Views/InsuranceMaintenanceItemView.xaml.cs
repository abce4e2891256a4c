/*
 * The maintenance item control is exported without a creation policy, so sharing follows MEF's
 * default. Its view model reaches the XAML only through DataContext, set on import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("InsuranceMaintenanceItemView")]
    public partial class InsuranceMaintenanceItemView : UserControl
    {
        public InsuranceMaintenanceItemView()
        {
            InitializeComponent();
        }

        [Import]
        public InsuranceMaintenanceItemViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }
    }
}
