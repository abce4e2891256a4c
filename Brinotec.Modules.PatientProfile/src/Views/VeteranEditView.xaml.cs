/*
 * A veteran edit view exported to MEF by name as a non-shared part, with its imported view model
 * set as the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("VeteranEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class VeteranEditView : UserControl
    {
        public VeteranEditView()
        {
            this.InitializeComponent();
        }

        [Import]
        public VeteranEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
