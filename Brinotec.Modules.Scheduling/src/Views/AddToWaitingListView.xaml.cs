/*
 * Code-behind for a non-shared, MEF-exported RadWindow that binds to its imported view model
 * through DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;
using System.Windows;
namespace Brinotec.Modules.Scheduling.Views
{
    [Export("AddToWaitingListView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddToWaitingListView : RadWindow
    {
        public AddToWaitingListView()
        {
            InitializeComponent();
            // Requests focus after InitializeComponent builds the content, before MEF assigns the
            // view model.
            this.Focus();
        }

        [Import]
        public AddToWaitingListViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
