/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * MigrantEditViewModel becomes its DataContext through a setter-only property that cannot be read
 * back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("MigrantEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MigrantEditView : UserControl
    {
        public MigrantEditView()
        {
            InitializeComponent();
        }

        [Import]
        public MigrantEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
