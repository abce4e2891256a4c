/*
 * Code-behind for a view that MEF exports by contract name and builds anew for each request; the
 * injected view model becomes its data context. Prism orders views in a region by comparing their
 * sort hint strings, so "001" sorts ahead of views whose hints compare higher.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("PatientMovementsView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("001")]
    public partial class PatientMovementsView : UserControl
    {
        public PatientMovementsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigned by MEF after construction, which replaces the data context that bindings read
        /// from.
        /// </summary>
        [Import]
        public PatientMovementsViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
