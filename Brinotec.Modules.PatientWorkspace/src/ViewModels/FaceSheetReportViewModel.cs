/*
 * View model for a page that shows a named report for one patient. Prism navigation passes in the
 * patient, report and title through Initialize. ServerPath builds the report service address from
 * the location of the running application, and ReportingExtensions lists the export formats on
 * offer. Cancelling resets that patient's workspace.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Logging;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Services;
using Telerik.Windows.Controls.Navigation;
using Telerik.ReportViewer.Silverlight;
using Telerik.Reporting.Service;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so report pages opened for different
    /// patients do not share state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FaceSheetReportViewModel : NavigationAwareViewModel
    {
        [Import]
        public IReportServiceClientFactory ReportServiceClient { get; set; }
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        /// <summary>
        /// Filled once in the constructor; it is not raised through change notification, so
        /// replacing the collection later will not update bindings.
        /// </summary>
        public ObservableCollection<ExtensionInfo> ReportingExtensions { get; set; }

        public string PatientId { get; set; }
        private string reportName;
        public string ReportName
        {
            get
            {
                return reportName;
            }
            set
            {
                this.reportName = value;
                RaisePropertyChanged(() => ReportName);
            }
        }

        public Uri ServerPath
        {
            get
            {
                // Swaps the xap path in the host URI for the report service, e.g.
                // ".../app/ClientBin/Brinotec.Client.xap" becomes ".../app/ReportService1.svc"; if
                // that text is absent, Replace leaves the URI unchanged.
                return new Uri(Application.Current.Host.Source.AbsoluteUri.Replace("ClientBin/Brinotec.Client.xap", "ReportService1.svc"));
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
                RaisePropertyChanged(() => Title);
            }
        }

        public FaceSheetReportViewModel()
        {
            // Offers three export formats, each pairing an internal name with a display name: PDF,
            // Rich Text Format, and IMAGE, which is shown to the user as TIFF.
            this.ReportingExtensions = new ObservableCollection<ExtensionInfo>() { new ExtensionInfo() { Name = "PDF", LocalizedName = "PDF" }, new ExtensionInfo() { Name = "RTF", LocalizedName="Rich Text Format" }, new ExtensionInfo() { Name = "IMAGE", LocalizedName="TIFF" } };
            this.KeepAlive = false;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // The three keys must match the query parameters used when navigating to this page.
            // PatientId is kept for the reset done on cancel.
            this.PatientId = navigationContext.Parameters["PatientId"];
            this.ReportName = navigationContext.Parameters["ReportName"];
            this.Title = navigationContext.Parameters["ReportTitle"];
        }

        /// <summary>
        /// Relies on Initialize having run, because PatientId is the key handed to
        /// ResetPatientWorkspace. KeepAlive is cleared before the reset.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            KeepAlive = false;
            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
        }
    }
}
