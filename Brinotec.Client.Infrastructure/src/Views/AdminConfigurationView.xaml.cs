/*
 * Code-behind exported to MEF under the name AdminConfigurationView; when MEF sets the imported
 * view model, the setter makes it the view's DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Client.Infrastructure.Views
{
    [Export("AdminConfigurationView")]
    public partial class AdminConfigurationView
    {
        public AdminConfigurationView()
        {
            InitializeComponent();
        }

        [Import]
        public AdminConfigurationViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
