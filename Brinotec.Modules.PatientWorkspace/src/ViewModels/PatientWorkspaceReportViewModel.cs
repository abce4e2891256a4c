/*
 * Shows one patient report. Initialize copies the patient and report details from the navigation
 * parameters into properties. ServerPath gives the report service address, derived from the
 * running package's URI, and ReportingExtensions lists the three export formats offered.
 * Cancelling turns KeepAlive off and asks the workspace service to reset that patient's workspace.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Telerik.Reporting.Service;
using Telerik.ReportViewer.Silverlight;
using System.ComponentModel.Composition;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    /// <summary>
    /// Non-shared creation gives each import a new instance, so report details from one navigation
    /// do not carry into the next.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientWorkspaceReportViewModel : NavigationAwareViewModel
    {
        [Import]
        public IReportServiceClientFactory ReportServiceClient { get; set; }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        public PatientWorkspaceReportViewModel()
        {
            // Each entry pairs a format name with the label shown for it. The IMAGE entry is
            // labelled TIFF.
            ReportingExtensions =
                new ObservableCollection<ExtensionInfo>
                    {
                        new ExtensionInfo { Name = "PDF", LocalizedName = "PDF" },
                        new ExtensionInfo { Name = "RTF", LocalizedName = "Rich Text Format" },
                        new ExtensionInfo { Name = "IMAGE", LocalizedName = "TIFF" }
                    };

            KeepAlive = false;
        }

        public ObservableCollection<ExtensionInfo> ReportingExtensions { get; set; }

        public string PatientId { get; set; }

        public string PatientName { get; set; }

        public string PatientHrcn { get; set; }

        public string ReportType { get; set; }

        private string reportName;

        public string ReportName
        {
            get
            {
                return this.reportName;
            }
            set
            {
                this.reportName = value;
                this.RaisePropertyChanged(() => this.ReportName);
            }
        }

        /// <summary>
        /// This is derived from the host URI of the running package. For example,
        /// ".../ClientBin/Brinotec.Client.xap" becomes ".../ReportService1.svc". If the package is
        /// renamed or moved out of ClientBin, the replace does nothing and the URI points at the
        /// package itself.
        /// </summary>
        public Uri ServerPath
        {
            get
            {
                return new Uri(
                    Application.Current.Host.Source.AbsoluteUri.Replace(
                        "ClientBin/Brinotec.Client.xap", "ReportService1.svc"),
                    UriKind.Absolute);
            }
        }

        private string title;

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                this.RaisePropertyChanged(() => this.Title);
            }
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // All six values are read by parameter key, and the caller must supply these keys.
            // Title comes from "ReportTitle", and PatientHrcn from "PatientHrcn".
            this.PatientId = navigationContext.Parameters["PatientId"];
            this.PatientName = navigationContext.Parameters["PatientName"];
            this.ReportName = navigationContext.Parameters["ReportName"];
            this.Title = navigationContext.Parameters["ReportTitle"];
            this.ReportType = navigationContext.Parameters["ReportType"];
            this.PatientHrcn = navigationContext.Parameters["PatientHrcn"];
        }

        protected override void ExecuteCancelCommand()
        {
            KeepAlive = false;
            // This uses the PatientId stored by Initialize, so it depends on Initialize having run
            // for this instance.
            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
        }
    }
}
