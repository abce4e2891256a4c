/*
 * Ward-transfer screen exported to MEF by contract name; NonShared gives each importer a separate
 * instance whose DataContext is an injected view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("TransferWardView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TransferWardView
    {
        public TransferWardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF fills this property after the constructor has loaded the XAML.
        /// </summary>
        [Import]
        public TransferWardViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
