/*
 * MEF-exported user control whose XAML binds to a view model injected into DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("PrfLocalFlagMaintenanceItemView")]
    public partial class PrfLocalFlagMaintenanceItemView : UserControl
    {
        public PrfLocalFlagMaintenanceItemView()
        {
            InitializeComponent();
        }

        [Import]
        public PrfLocalFlagMaintenanceItemViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }
    }
}
