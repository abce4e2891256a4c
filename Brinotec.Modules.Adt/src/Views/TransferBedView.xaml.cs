/*
 * Bed-transfer dialog window exported by contract name, with a new instance per import; MEF
 * injects its view model, which becomes the DataContext for the XAML bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views {
    [Export("TransferBedView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TransferBedView: Telerik.Windows.Controls.RadWindow {
        public TransferBedView() {
            InitializeComponent();
        }
        [Import]
        public TransferBedViewModel ViewModel {
            // Write-only; the import is the only place the DataContext is assigned here.
            set { DataContext = value; }
        }
    }
}
