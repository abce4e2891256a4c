/*
 * Code-behind for the application-type maintenance item editor. MEF exports it under its class
 * name and creates a separate instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("ApplicationTypeMaintenanceItemEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ApplicationTypeMaintenanceItemEditView : UserControl
    {
        public ApplicationTypeMaintenanceItemEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The injected view model becomes the DataContext, so bindings stay empty until
        /// composition has run.
        /// </summary>
        [Import]
        public ApplicationTypeMaintenanceItemEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
