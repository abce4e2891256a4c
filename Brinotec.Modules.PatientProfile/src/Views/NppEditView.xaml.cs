/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * NppEditViewModel becomes its DataContext through a setter-only property that cannot be read
 * back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("NppEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NppEditView : UserControl
    {
        public NppEditView()
        {
            InitializeComponent();
        }

        [Import]
        public NppEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }

        
    }
}
