/*
 * MEF-exported view with sort hint "004", created for each import, with
 * PatientPriorAuthorizationViewModel injected as its DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PatientPriorAuthorizationView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("004")]
    public partial class PatientPriorAuthorizationView 
    {
        public PatientPriorAuthorizationView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientPriorAuthorizationViewModel ViewModel
        {
            // Write-only: the container assigns the view model once after construction, and
            // bindings reach it through DataContext.
            set { DataContext = value; }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
