/*
 * Code-behind for a MEF-exported view, created anew for each import, whose injected
 * PatientBenefitsViewModel becomes its DataContext. Prism orders region views by the sort hint as
 * a string, so "002" falls after "001".
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PatientBenefitsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("002")]
    public partial class PatientBenefitsView
    {
        public PatientBenefitsView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientBenefitsViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
