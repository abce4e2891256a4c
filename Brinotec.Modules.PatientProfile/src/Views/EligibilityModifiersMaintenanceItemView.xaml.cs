/*
 * Exported as EligibilityModifiersMaintenanceItemView with no creation policy, so MEF shares one
 * instance unless an importer asks for a new one, unlike the NonShared edit views.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for EligibilityModifiersMaintenanceItemView.xaml
    /// </summary>
    [Export("EligibilityModifiersMaintenanceItemView")]
    public partial class EligibilityModifiersMaintenanceItemView
    {
        public EligibilityModifiersMaintenanceItemView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Because the view is shared, it keeps whichever view model MEF injected when it was first
        /// composed.
        /// </summary>
        [Import]
        public EligibilityModifiersMaintenanceItemViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
