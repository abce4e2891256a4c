/*
 * List view that MEF exports by name; the imported view model is assigned as DataContext so the
 * bindings resolve.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtListView")]
    public partial class AdtListView : UserControl
    {
        public AdtListView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtListViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
