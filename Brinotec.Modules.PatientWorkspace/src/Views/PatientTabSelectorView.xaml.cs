/*
 * Code-behind for the patient tab selector popup window, created anew for each import, with the
 * imported view model set as its DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("PatientTabSelectorView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientTabSelectorView : RadWindow
    {
        public PatientTabSelectorView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientTabSelectorViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
