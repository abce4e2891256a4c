/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * FamilyEditViewModel becomes its DataContext through a setter-only property that cannot be read
 * back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("FamilyEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FamilyEditView : UserControl
    {
        public FamilyEditView()
        {
            InitializeComponent();
        }

        [Import]
        public FamilyEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
