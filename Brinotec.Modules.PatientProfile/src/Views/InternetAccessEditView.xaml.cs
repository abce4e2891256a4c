/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * InternetAccessEditViewModel becomes its DataContext through a setter-only property that cannot
 * be read back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("InternetAccessEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InternetAccessEditView : UserControl
    {
        public InternetAccessEditView()
        {
            InitializeComponent();
        }

        [Import]
        public InternetAccessEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
