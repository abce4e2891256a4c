/*
 * A RadWindow exported to MEF under the contract name UserSettingsView, with a new instance for
 * each import; its data context is whatever view model MEF injects through the write-only
 * ViewModel property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;

namespace Brinotec.Client.Infrastructure.UserSettings
{
    [Export("UserSettingsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserSettingsView : RadWindow
    {
        public UserSettingsView()
        {
            InitializeComponent();
            
        }

        [Import]
        public UserSettingsViewModel ViewModel { set { this.DataContext = value; } }
    }
}
