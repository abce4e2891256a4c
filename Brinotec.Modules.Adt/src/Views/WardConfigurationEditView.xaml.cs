/*
 * Code-behind for a view exported as non-shared, so each request yields a new view with its own
 * injected view model set as data context.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("WardConfigurationEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WardConfigurationEditView : UserControl
    {
        public WardConfigurationEditView()
        {
            InitializeComponent();
        }

        [Import]
        public WardConfigurationEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
