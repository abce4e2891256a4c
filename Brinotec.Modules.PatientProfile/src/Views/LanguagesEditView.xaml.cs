/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * LanguagesEditViewModel becomes its DataContext through a setter-only property that cannot be
 * read back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("LanguagesEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LanguagesEditView : UserControl
    {
        public LanguagesEditView()
        {
            InitializeComponent();
        }

        [Import]
        public LanguagesEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
