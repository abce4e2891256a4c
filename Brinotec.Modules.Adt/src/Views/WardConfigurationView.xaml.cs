/*
 * Code-behind for a view exported as shared, so a container holds one instance and its view model
 * import is assigned once and then reused.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("WardConfigurationView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class WardConfigurationView : UserControl
    {
        public WardConfigurationView()
        {
            InitializeComponent();
        }

        [Import]
        public WardConfigurationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
