/*
 * Code-behind for the patient workspace view, which MEF shares as a single instance, with the
 * imported view model set as its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("PatientWorkspaceView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class PatientWorkspaceView : UserControl
    {
        public PatientWorkspaceView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientWorkspaceViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
