/*
 * Filter view that MEF exports by name; the setter-only import places the injected view model in
 * DataContext for the XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtFilterView")]
    public partial class AdtFilterView : UserControl
    {
        public AdtFilterView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtFilterViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
