/*
 * WPF user control exported through MEF under a string contract name, shared as one instance per
 * container, with bindings fed by an injected view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using Brinotec.Modules.ConfigurationWorkspace.ViewModels;

namespace Brinotec.Modules.ConfigurationWorkspace.Views
{
    [Export("ConfigurationWorkspaceView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ConfigurationWorkspaceView : UserControl
    {
        public ConfigurationWorkspaceView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MEF sets this import after the constructor runs; the property is write-only and just
        /// replaces DataContext.
        /// </summary>
        [Import]
        public ConfigurationWorkspaceViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
