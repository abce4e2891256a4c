/*
 * A veteran view exported to MEF as a non-shared part, with its imported view model as its
 * DataContext. Its ViewSortHint of "006" sorts it after hints such as "003" in a Prism region.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("VeteranView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("006")]
    public partial class VeteranView : UserControl
    {
        public VeteranView()
        {
            this.InitializeComponent();
        }

        [Import]
        public VeteranViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
