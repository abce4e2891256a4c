/*
 * Popup edit view exported with its full type name as the contract string, so a lookup must use
 * that exact name; MEF builds a new instance for each request.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for EligibilityModifiersPopupEditView.xaml
    /// </summary>
    [Export("Brinotec.Modules.PatientProfile.Views.EligibilityModifiersPopupEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EligibilityModifiersPopupEditView
    {
        public EligibilityModifiersPopupEditView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The imported view model becomes the DataContext once MEF has composed the view.
        /// </summary>
        [Import]
        public EligibilityModifiersPopupEditViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
