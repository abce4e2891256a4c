/*
 * Code-behind for the patient panel, created anew for each import, with a setter-only property
 * that makes the imported view model its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("PatientPanelView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientPanelView : UserControl
    {
        public PatientPanelView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientPanelViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
