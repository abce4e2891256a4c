/*
 * Creates a new, unshared edit control whenever MEF resolves the named contract. The only link to
 * its logic is the write-only import below.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PolicyHolderEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PolicyHolderEditView : UserControl
    {
        public PolicyHolderEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Has no getter. Setting it after InitializeComponent replaces the DataContext that the
        /// XAML bindings read.
        /// </summary>
        [Import]
        public PolicyHolderEditViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
