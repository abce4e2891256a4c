/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * NotesEditViewModel becomes its DataContext through a setter-only property that cannot be read
 * back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("NotesEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NotesEditView : UserControl
    {
        public NotesEditView()
        {
            InitializeComponent();
        }

        [Import]
        public NotesEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
