/*
 * Code-behind for a WPF edit view that MEF creates anew for each import under its export name; the
 * injected view model is kept only as the data context its XAML binds to.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export( "EmployerGroupInsuranceMaintenanceItemEditView" )]
    [PartCreationPolicy( CreationPolicy.NonShared )]
    public partial class EmployerGroupInsuranceMaintenanceItemEditView : UserControl
    {
        public EmployerGroupInsuranceMaintenanceItemEditView()
        {
            InitializeComponent();
            
        }

        
        [Import]
        public EmployerGroupInsuranceMaintenanceItemEditViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
