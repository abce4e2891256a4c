/*
 * MEF-exported edit control, a new instance per import, whose XAML binds to the view model
 * injected into DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("PrfLocalFlagMaintenanceItemEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PrfLocalFlagMaintenanceItemEditView : UserControl
    {
        public PrfLocalFlagMaintenanceItemEditView()
        {
            InitializeComponent();
        }

        [Import]
        public PrfLocalFlagMaintenanceItemEditViewModel ViewModel
        {
            // Write-only: the view model can be read back only through DataContext.
            set
            {
                this.DataContext = value;
            }
        }
    }
}
