/*
 * Code-behind for a MEF-exported user control, made anew for each import, that binds its injected
 * DocumentSummaryViewModel as DataContext; its Prism sort hint "005" matches LegalDocumentsView's.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("DocumentSummaryView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("005")]
    public partial class DocumentSummaryView : UserControl
    {
        public DocumentSummaryView()
        {
            InitializeComponent();
        }

        [Import]
        public DocumentSummaryViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
