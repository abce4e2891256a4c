/*
 * Provider-transfer screen exported to MEF under a string contract name; NonShared creates a
 * separate instance per import, bound to an injected view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("TransferProviderView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TransferProviderView
    {
        public TransferProviderView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF supplies this after construction, and the setter hands it to DataContext.
        /// </summary>
        [Import]
        public TransferProviderViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
