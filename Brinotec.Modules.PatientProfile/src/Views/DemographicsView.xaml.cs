/*
 * Code-behind for a MEF-exported user control, made anew for each import, that binds its injected
 * DemographicsViewModel as DataContext; Prism's sort hint "001" places it first among these views
 * in its region.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("DemographicsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("001")]
    public partial class DemographicsView : UserControl
    {
        public DemographicsView()
        {
            InitializeComponent();
        }

        [Import]
        public DemographicsViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
