/*
 * Main view that MEF exports by contract name; the imported view model becomes its DataContext so
 * the markup bindings resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtView")]
    public partial class AdtView : UserControl
    {
        public AdtView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
