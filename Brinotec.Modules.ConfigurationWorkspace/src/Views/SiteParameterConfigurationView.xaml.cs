/*
 * Code-behind for a WPF user control that MEF exports by string contract name and keeps as one
 * shared instance per container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using Brinotec.Modules.ConfigurationWorkspace.ViewModels;

namespace Brinotec.Modules.ConfigurationWorkspace.Views
{
    [Export("SiteParameterConfigurationView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SiteParameterConfigurationView : UserControl
    {
        public SiteParameterConfigurationView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The injected view model becomes DataContext, so XAML bindings resolve against it once
        /// composition sets this property.
        /// </summary>
        [Import]
        public SiteParameterConfigurationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
