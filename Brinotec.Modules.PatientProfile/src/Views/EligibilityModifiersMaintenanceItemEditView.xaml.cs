/*
 * Edit view for one eligibility modifiers maintenance item, exported to MEF under its own contract
 * string with NonShared creation, so each edit gets a separate instance.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for EligibilityModifiersMaintenanceItemEditView.xaml
    /// </summary>
    [Export("EligibilityModifiersMaintenanceItemEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EligibilityModifiersMaintenanceItemEditView
    {
        public EligibilityModifiersMaintenanceItemEditView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Once MEF composes the view it sets this import, and the view model becomes the
        /// DataContext for the edit form bindings.
        /// </summary>
        [Import]
        public EligibilityModifiersMaintenanceItemEditViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
