/*
 * MEF-exported view with sort hint "001", created for each import. It takes
 * PatientInsuranceViewModel as DataContext and forwards button clicks to that view model's edit
 * command.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Events;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PatientInsuranceView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("001")]
    public partial class PatientInsuranceView
    {
        public PatientInsuranceView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientInsuranceViewModel ViewModel
        {
            set { DataContext = value; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Senders that are not Buttons are ignored. The button's CommandParameter goes to
            // EditInsuranceCommand, and the DataContext cast assumes the import has already been
            // set.
            Button button = sender as Button;
            if (button != null)
            {
                ((PatientInsuranceViewModel) DataContext).EditInsuranceCommand.Execute(button.CommandParameter);
            }
        }
    }
}
