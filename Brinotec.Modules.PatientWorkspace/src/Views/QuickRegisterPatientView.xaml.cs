/*
 * Code-behind for the quick-register popup window, created anew for each import, with the imported
 * view model as its DataContext. Its handlers screen backspace characters out of the SSN input and
 * normalise the stored value.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.MaskedInput;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("QuickRegisterPatientView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class QuickRegisterPatientView : RadWindow
    {
        public QuickRegisterPatientView()
        {
            InitializeComponent();
        }

        [Import]
        public QuickRegisterPatientViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }

        private void rmtbSocialSecurityNumber_ValueChanging(object sender, RadMaskedInputValueChangingEventArgs e)
        {
            // Marks the change as handled when the proposed value contains a backspace character.
            if (e.NewValue != null && e.NewValue.ToString().Contains("\b"))
            {
                e.Handled = true;
            }
        }

        private void rmtbSocialSecurityNumber_ValueChanged(object sender, RadRoutedEventArgs e)
        {
            // The cast requires the sender to be a masked text input. A non-null value is written
            // back upper-cased with outer spaces trimmed, so " ab " becomes "AB".
            var input = (RadMaskedTextInput)sender;
            if (input.Value != null)
            {
                input.Value = input.Value.ToString().ToUpper().Trim();
            }
        }
       
    }
}
