/*
 * A tribal edit view exported to MEF by name as a non-shared part, with its imported view model
 * set as the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("TribalEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TribalEditView : UserControl
    {
        public TribalEditView()
        {
            this.InitializeComponent();
        }

        [Import]
        public TribalEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
