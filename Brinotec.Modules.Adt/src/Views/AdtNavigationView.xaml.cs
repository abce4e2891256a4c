/*
 * Navigation view that MEF exports by contract name; the injected view model becomes DataContext
 * for the XAML bindings.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtNavigationView")]
    public partial class AdtNavigationView : UserControl
    {
        public AdtNavigationView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtNavigationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
