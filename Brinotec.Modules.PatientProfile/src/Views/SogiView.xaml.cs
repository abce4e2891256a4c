/*
 * Each request for this MEF-exported control gets a new instance, and ViewSortHint "012" lets
 * Prism order it among a region's views by string comparison.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Brinotec.Modules.PatientProfile.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientProfile.Views
{
    [ViewSortHint("012")]
    [Export("SogiView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SogiView : UserControl
    {
        public SogiView()
        {
            InitializeComponent();
        }

        [Import]
        public SogiViewModel ViewModel
        {
            // The view keeps no reference of its own and only hands the view model to DataContext.
            set { DataContext = value; }
        }
    }
}
