/*
 * Exports this edit control under a named MEF contract as a non-shared part. The view model
 * arrives through a write-only import and is placed straight into the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("WorkmansCompEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WorkmansCompEditView : UserControl
    {
        public WorkmansCompEditView()
        {
            InitializeComponent();
        }

        [Import]
        public WorkmansCompEditViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
