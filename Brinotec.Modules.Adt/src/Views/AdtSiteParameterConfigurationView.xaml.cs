/*
 * Site parameter configuration view that MEF exports by name. Because it is non-shared, each
 * request gets a new instance with its own injected view model as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtSiteParameterConfigurationView"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AdtSiteParameterConfigurationView : UserControl
    {
        public AdtSiteParameterConfigurationView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtSiteParameterConfigurationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
