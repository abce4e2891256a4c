/*
 * Exports this edit control to MEF under a string contract name, and every request gets a new
 * instance rather than a shared one.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("MedicaidEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MedicaidEditView : UserControl
    {
        public MedicaidEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF calls this setter after the constructor, so the XAML is already loaded when the
        /// DataContext is assigned.
        /// </summary>
        [Import]
        public MedicaidEditViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
