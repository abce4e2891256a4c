/*
 * Report viewer window exported by contract name, with a new instance for each import. MEF injects
 * the view model, which becomes the DataContext. When the report starts rendering, the handler
 * fills the report parameters from that view model and its application context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using Brinotec.Modules.Adt.ViewModels;
using Telerik.ReportViewer.Silverlight;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Modules.Adt.Views {
    [Export("ADTReportViewer")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ADTReportViewer: Telerik.Windows.Controls.RadWindow {
        public ADTReportViewer() {
            InitializeComponent();
        }
        [Import]
        public ADTReportViewerViewModel ViewModel {
            // The property is write-only, so code reads the view model back by casting
            // DataContext.
            set { DataContext = value; }
        }

        private void SchReportViewer_RenderBegin(object sender, RenderBeginEventArgs args) {
            // The cast throws if DataContext holds anything other than this view model type.
            var viewModel = (ADTReportViewerViewModel) DataContext;
            var reportItem = viewModel.ReportItem;

            args.ParameterValues["rpReportName"] = reportItem.Name;
            args.ParameterValues["rpFacilityId"] = viewModel.AppContext.CurrentDivision.ID;
            args.ParameterValues["rpUserId"] = viewModel.AppContext.CurrentUser.Id;
            args.ParameterValues["rpAdmissionId"] = viewModel.AdmissionId;
            args.ParameterValues["rpPatientId"] = viewModel.PatientId;

            // Custom parameters are applied after the fixed rp* values, so an entry keyed, say,
            // "rpPatientId" replaces the patient id set above.
            if (reportItem.ReportParam != null) {
                foreach (var reportParam in reportItem.ReportParam) {
                    args.ParameterValues[reportParam.Key] = reportParam.Value;
                }
            }
        }
    }
}
