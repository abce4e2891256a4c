#pragma warning disable 1591

namespace Brinotec.Modules.PatientWorkspace.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Telerik.Windows.Controls;
    using Telerik.ReportViewer.Silverlight;
    
    
    /// <summary>
    /// PatientWorkspaceReportView
    /// </summary>
    [System.ComponentModel.Composition.ExportAttribute("PatientWorkspaceReportView")]
    [System.ComponentModel.Composition.PartCreationPolicyAttribute(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class PatientWorkspaceReportView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// PatientWorkspaceReportView Constructor
        /// </summary>
        public PatientWorkspaceReportView() {
            this.InitializeComponent();
        }
        
        [System.ComponentModel.Composition.ImportAttribute()]
        public Brinotec.Modules.PatientWorkspace.ViewModels.PatientWorkspaceReportViewModel ViewModel {
            set {
                this.DataContext = value;
            }
        }
        
        private void PatientWorkspaceReportViewerRenderBegin(object sender, RenderBeginEventArgs args) {
            var viewmodel = (Brinotec.Modules.PatientWorkspace.ViewModels.PatientWorkspaceReportViewModel)DataContext;

            args.ParameterValues["PatientId"] = viewmodel.PatientId;
            args.ParameterValues["PatientName"] = viewmodel.PatientName;
            args.ParameterValues["rpFacilityId"] = viewmodel.AppContext.CurrentDivision.ID;
            args.ParameterValues["rpUserId"] = viewmodel.AppContext.CurrentUser.Id;
            args.ParameterValues["rpReportType"] = viewmodel.ReportType;
            args.ParameterValues["rpReportName"] = viewmodel.Title;
            args.ParameterValues["rpLetterType"] = "P";
            args.ParameterValues["rpAppointments"] = viewmodel.PatientId;
            args.ParameterValues["PatientHrcn"] = viewmodel.PatientHrcn;
        }
    }
}
