/*
 * Code-behind for a RadWindow exported for name-based lookup with a fresh instance each time; its
 * imported view model is handed straight to DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using System.Windows;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("BulkCancellationView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BulkCancellationView : RadWindow
    {
        public BulkCancellationView()
        {
            InitializeComponent();
        }

        [Import]
        public BulkCancellationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
