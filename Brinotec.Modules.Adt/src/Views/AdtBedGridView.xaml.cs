/*
 * Bed grid view that MEF exports by contract name; the imported view model becomes its DataContext
 * so the XAML bindings resolve.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtBedGridView")]
    public partial class AdtBedGridView : UserControl
    {
        public AdtBedGridView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtBedGridViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
