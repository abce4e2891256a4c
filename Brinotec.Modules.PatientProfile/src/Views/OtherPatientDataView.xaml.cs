/*
 * Code-behind for a MEF-exported user control, made anew for each import, that binds its injected
 * OtherPatientDataViewModel as DataContext; Prism's sort hint "007" orders it among views in its
 * region.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("OtherPatientDataView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("007")]
    public partial class OtherPatientDataView : UserControl
    {
        public OtherPatientDataView()
        {
            InitializeComponent();
        }

        [Import]
        public OtherPatientDataViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
