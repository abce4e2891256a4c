/*
 * Exported as EmployerMaintenanceItemView with no creation policy, so MEF shares a single instance
 * unless an importer asks for a new one.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for EmployerMaintenanceItemView.xaml
    /// </summary>
    [Export("EmployerMaintenanceItemView")]
    public partial class EmployerMaintenanceItemView
    {
        public EmployerMaintenanceItemView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The shared view keeps the view model it was given at first composition as its
        /// DataContext.
        /// </summary>
        [Import]
        public EmployerMaintenanceItemViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
