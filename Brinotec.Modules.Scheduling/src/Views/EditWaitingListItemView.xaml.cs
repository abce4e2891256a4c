/*
 * Code-behind for a non-shared RadWindow; its only logic is the write-only import, which binds the
 * window's XAML to the supplied view model through DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("EditWaitingListItemView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EditWaitingListItemView : RadWindow
    {
        public EditWaitingListItemView()
        {
            InitializeComponent();
        }

        [Import]
        public EditWaitingListItemViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
