/*
 * Code-behind for a MEF-exported user control, made anew for each import, that binds its injected
 * FamilyViewModel as DataContext; Prism's sort hint "002" orders it by string comparison among
 * region views.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("FamilyView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("002")]
    public partial class FamilyView : UserControl
    {
        public FamilyView()
        {
            InitializeComponent();
        }

        [Import]
        public FamilyViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
