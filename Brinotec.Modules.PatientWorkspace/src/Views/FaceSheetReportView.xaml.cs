/*
 * Code-behind for the face sheet report viewer. MEF gives each view its own view model as the
 * DataContext. Just before the report renders, the handler copies the patient, division and user
 * IDs into the report parameters.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Telerik.ReportViewer.Silverlight;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("FaceSheetReportView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FaceSheetReportView : UserControl
    {
        public FaceSheetReportView()
        {
            InitializeComponent();
        }

        [Import]
        public FaceSheetReportViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }

        private void FaceSheetReportViewerRenderBegin(object sender, RenderBeginEventArgs args)
        {
            // The cast expects the imported view model to already be the DataContext when
            // rendering starts. The patient ID goes out under two parameter names, PatientId and
            // rpPatient, so report definitions using either name receive it.
            var viewModel = (FaceSheetReportViewModel)DataContext;
            args.ParameterValues["PatientId"] = viewModel.PatientId;
            
            args.ParameterValues["rpPatient"] = viewModel.PatientId;
            args.ParameterValues["rpFacilityId"] = viewModel.AppContext.CurrentDivision.ID;
            args.ParameterValues["rpUserId"] = viewModel.AppContext.CurrentUser.Id;
        }
    }
}
