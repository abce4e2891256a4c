/*
 * Code-behind for the advanced patient search view, which MEF shares as a single instance. The
 * view model is read and written through the DataContext, and SSN input is forced to upper case.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("PatientAdvancedSearchView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class PatientAdvancedSearchView : UserControl
    {
        public PatientAdvancedSearchView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientAdvancedSearchViewModel ViewModel { get { return (PatientAdvancedSearchViewModel)DataContext; } set { DataContext = value; } }

        void OnSsnChanged(object sender, RadRoutedEventArgs e)
        {
            // The handler skips senders that are not masked text inputs and empty values.
            // Otherwise it writes back the upper-cased text, so an entry of ab becomes AB.
            var maskedTextInput = sender as RadMaskedTextInput;
            if (maskedTextInput == null)
            {
                return;
            }

            if (maskedTextInput.Value == null)
            {
                return;
            }

            maskedTextInput.Value = maskedTextInput.Value.ToString().ToUpper();
        }
    }
}
