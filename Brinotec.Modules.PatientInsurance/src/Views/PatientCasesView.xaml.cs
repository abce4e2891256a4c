/*
 * MEF-exported view with sort hint "003", created for each import, whose PatientCasesViewModel is
 * injected as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PatientCasesView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("003")]
    public partial class PatientCasesView
    {
        public PatientCasesView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientCasesViewModel ViewModel
        {
            // Unlike its sibling views, this view model can be read back. The cast throws if
            // DataContext holds another type.
            get { return (PatientCasesViewModel) DataContext; }
            set { DataContext = value; }
        }
    }
}
