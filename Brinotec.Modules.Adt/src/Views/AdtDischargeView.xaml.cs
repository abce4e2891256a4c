/*
 * Discharge view that MEF exports by name; its bindings work against the view model injected by
 * the import setter.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtDischargeView")]
    public partial class AdtDischargeView : UserControl
    {
        public AdtDischargeView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtDischargeViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
