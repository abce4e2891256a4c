/*
 * Code-behind for an exported view whose imported view model is set as its data context. No
 * creation policy is declared, so MEF's default lets each importer decide whether the instance is
 * shared.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("RoombedConfigurationView")]
    public partial class RoombedConfigurationView : UserControl
    {
        public RoombedConfigurationView()
        {
            InitializeComponent();
        }

        [Import]
        public RoombedConfigurationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
