/*
 * Edit view for one employer maintenance item, exported to MEF as EmployerMaintenanceItemEditView,
 * with a new instance for each request.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for EmployerMaintenanceItemEditView.xaml
    /// </summary>
    [Export("EmployerMaintenanceItemEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EmployerMaintenanceItemEditView
    {
        public EmployerMaintenanceItemEditView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// MEF sets this after the constructor has run, and the view model then becomes the source
        /// for the edit bindings.
        /// </summary>
        [Import]
        public EmployerMaintenanceItemEditViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
