/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * NextOfKinEditViewModel becomes its DataContext through a setter-only property that cannot be
 * read back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("NextOfKinEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NextOfKinEditView : UserControl
    {
        public NextOfKinEditView()
        {
            InitializeComponent();
        }

        [Import]
        public NextOfKinEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
