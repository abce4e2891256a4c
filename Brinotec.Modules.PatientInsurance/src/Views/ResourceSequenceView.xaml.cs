/*
 * Exports this list control to MEF as a non-shared part and sets its injected view model as the
 * DataContext. The sort hint "002" lets Prism order it against other views in the same region.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using Microsoft.Practices.Prism.Regions;

using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("ResourceSequenceView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHintAttribute("002")]
    public partial class ResourceSequenceView : UserControl
    {
        public ResourceSequenceView()
        {
            InitializeComponent();
        }

        [Import]
        public ResourceSequenceViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
