/*
 * Code-behind for a MEF-exported user control, created anew for each import, whose injected
 * EmergencyContactEditViewModel becomes its DataContext through a setter-only property.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("EmergencyContactEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EmergencyContactEditView : UserControl
    {
        public EmergencyContactEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With no getter, the view model can't be read back through this property.
        /// </summary>
        [Import]
        public EmergencyContactEditViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
