/*
 * Exports a view under the contract name "PatientRecordNotificationView", with a new instance per
 * import; its sort hint "009" orders it after views with lower hints such as "001".
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.ViewModels;
using System.Windows.Controls;

namespace Brinotec.Modules.PatientProfile.Views
{
    [ExportAttribute("PatientRecordNotificationView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHintAttribute("009")]
    public partial class PatientRecordNotificationView : UserControl
    {
        public PatientRecordNotificationView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientRecordNotificationViewModel ViewModel
        {
            // Write-only: the imported view model becomes the DataContext.
            set { DataContext = value; }
        }
    }
}
