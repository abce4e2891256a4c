/*
 * Exports this edit control under a string contract with the NonShared policy, so each composition
 * builds a separate instance. MEF then injects the view model as its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("RailRoadEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RailRoadEditView : UserControl
    {
        public RailRoadEditView()
        {
            InitializeComponent();
        }

        [Import]
        public RailRoadEditViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
