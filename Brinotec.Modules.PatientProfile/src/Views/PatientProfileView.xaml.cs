/*
 * Exports a view under the contract name "PatientProfileView", with a new instance per import and
 * sort hint "001" for ordering inside a Prism region.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.ViewModels;
using System.Windows.Controls;
using Microsoft.Practices.Prism;

namespace Brinotec.Modules.PatientProfile.Views
{
    [ExportAttribute("PatientProfileView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHintAttribute("001")]
    public partial class PatientProfileView : UserControl
    {
        public PatientProfileView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientProfileViewModel ViewModel
        {
            // Write-only: the view model MEF injects becomes the DataContext for XAML bindings.
            set { DataContext = value; }
        }
    }
}
