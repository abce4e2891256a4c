/*
 * Gives each importer its own edit control through MEF. The view model that MEF injects is set as
 * the DataContext and becomes the source for every binding in the XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("MedicareEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MedicareEditView : UserControl
    {
        public MedicareEditView()
        {
            InitializeComponent();
        }

        [Import]
        public MedicareEditViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
