/*
 * Popup edit view whose MEF contract is its full type name written as a string, created anew for
 * each request.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for EmployerPopupEditView.xaml
    /// </summary>
    [Export("Brinotec.Modules.PatientProfile.Views.EmployerPopupEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EmployerPopupEditView
    {
        public EmployerPopupEditView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The injected EmployerPopupEditViewModel becomes the DataContext, so the popup's bindings
        /// resolve against it.
        /// </summary>
        [Import]
        public EmployerPopupEditViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
