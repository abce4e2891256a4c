/*
 * Code-behind for the application-type maintenance item view. No creation policy is set, so MEF's
 * default Any applies and sharing follows what the importer requests.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("ApplicationTypeMaintenanceItemView")]
    public partial class ApplicationTypeMaintenanceItemView : UserControl
    {
        public ApplicationTypeMaintenanceItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigned during composition, and the view model then serves as the DataContext for the
        /// XAML bindings.
        /// </summary>
        [Import]
        public ApplicationTypeMaintenanceItemViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
