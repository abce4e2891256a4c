/*
 * MEF composes a new instance of this edit control for each request. It assigns the imported view
 * model as the DataContext, and all of the control's XAML bindings depend on it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("ThirdPartyLiabilityEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ThirdPartyLiabilityEditView : UserControl
    {
        public ThirdPartyLiabilityEditView()
        {
            InitializeComponent();
        }

        [Import]
        public ThirdPartyLiabilityViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
