/*
 * Patient view that MEF exports as non-shared, so each request gets a new instance; the sort hint
 * "004" orders it among the other views in its Prism region.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("PatientAdtView"), PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("004")]
    public partial class PatientAdtView : UserControl
    {
        public PatientAdtView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientAdtViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
