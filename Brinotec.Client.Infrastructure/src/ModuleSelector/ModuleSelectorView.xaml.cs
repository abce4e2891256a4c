/*
 * Code-behind for the module selector view, exported by contract name. Each import gets a new
 * instance, whose DataContext is the injected view model.
 */
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure.ModuleSelector
{
    [Export("ModuleSelectorView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ModuleSelectorView
    {                
        public ModuleSelectorView()
        {
            InitializeComponent();
        }

        [Import]
        public ModuleSelectorViewModel ViewModel
        {
            set { DataContext = value; }
        }       
    }
}
