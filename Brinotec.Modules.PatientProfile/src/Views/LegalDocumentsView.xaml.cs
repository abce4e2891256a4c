/*
 * Code-behind for a MEF-exported user control, made anew for each import, that binds its injected
 * LegalDocumentsViewModel as DataContext; its Prism sort hint "005" matches DocumentSummaryView's.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("LegalDocumentsView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("005")]
    public partial class LegalDocumentsView : UserControl
    {
        public LegalDocumentsView()
        {
            InitializeComponent();
        }

        [Import]
        public LegalDocumentsViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
