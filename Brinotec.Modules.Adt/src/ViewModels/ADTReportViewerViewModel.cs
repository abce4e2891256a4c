/*
 * Backs a popup that shows one report and offers export formats for it. Initialize reads the
 * report, admission id and patient id from its arguments and takes the title from the report's
 * name. Setting ReportItem rebuilds ReportingExtensions from the report's export flags. ServerPath
 * builds the report service address from the address the client package was loaded from. Cancel
 * closes this popup through the popup use case service.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    using Telerik.Reporting.Service;
    using Telerik.ReportViewer.Silverlight;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ADTReportViewerViewModel : AdtEditViewModelBase
    {
        private ObservableCollection<ExtensionInfo> _reportingExtensions;

        [Import]
        public IReportServiceClientFactory ReportServiceClient { get; set; }
        
        public ADTReportViewerViewModel()
        {
            // Starts with an empty collection, so bindings read a non-null list before any report
            // is set.
            this.ReportingExtensions = new ObservableCollection<ExtensionInfo>();
        }

        public ObservableCollection<ExtensionInfo> ReportingExtensions
        {
            get { return this._reportingExtensions; }
            set 
            {
                this._reportingExtensions = value;
                this.RaisePropertyChanged(() => this.ReportingExtensions);
            }
        }
        
        public Uri ServerPath
        {
            get
            {
                // Swaps the package path for the service file name on the same host. For example,
                // a source ending in "ClientBin/Brinotec.Client.xap" becomes the same site root
                // plus "ReportService1.svc". If that segment is absent, Replace leaves the address
                // unchanged.
                return new Uri(Application.Current.Host.Source.AbsoluteUri.Replace("ClientBin/Brinotec.Client.xap", "ReportService1.svc"), UriKind.Absolute);
            }
        }
        private ReportItem reportItem;
        public ReportItem ReportItem
        {
            get { return this.reportItem; }
            set
            {
                this.reportItem = value;
                this.RaisePropertyChanged(() => this.ReportItem);
                // Runs after the change notification. A null report returns early in
                // OnReportItemChanged and keeps the previous extension list.
                this.OnReportItemChanged(value);
            }
        }

        public string AdmissionId { get; set; }

        public string PatientId { get; set; }

        private void OnReportItemChanged(ReportItem report)
        {
            if (report == null)
            {
                return;
            }
            // Cleared first so formats from an earlier report do not carry over. Each flag is
            // tested on its own, so a report flagged Pdf and Csv lists PDF then CSV.
            this.ReportingExtensions.Clear();
                   
            if (report.ExportType.HasFlag(ReportExportType.Pdf))
            {
                this.ReportingExtensions.Add(new ExtensionInfo
                {
                    Name = "PDF",
                    LocalizedName = "PDF"
                });
            }

            if (report.ExportType.HasFlag(ReportExportType.Xls))
            {
                this.ReportingExtensions.Add(new ExtensionInfo
                {
                    Name = "XLS",
                    LocalizedName = "Microsoft Excel 97 or later"
                });
            }
            if (report.ExportType.HasFlag(ReportExportType.Csv))
            {
                this.ReportingExtensions.Add(new ExtensionInfo
                {
                    Name = "CSV",
                    LocalizedName = "CSV"
                });
            }
            if (report.ExportType.HasFlag(ReportExportType.Rtf))
            {
                this.ReportingExtensions.Add(new ExtensionInfo
                {
                    Name = "RTF",
                    LocalizedName = "Rich Text Format"
                });
            } 
            if (report.ExportType.HasFlag(ReportExportType.Img))
            {
                this.ReportingExtensions.Add(new ExtensionInfo
                {
                    Name = "IMAGE",
                    LocalizedName = "TIFF"
                });
            }
            // Notifies bindings once, after every allowed format has been added.
            this.RaisePropertyChanged(() => this.ReportingExtensions);
        }

        public override void Initialize(params object[] args)
        {
            // Argument order is fixed: report, admission id, patient id. Fewer than three
            // arguments, a non-report first argument, or a null id makes these lines throw. A null
            // report also throws on the next line, when Name is read.
            this.ReportItem = (ReportItem)args[0];
            this.AdmissionId = args[1].ToString();
            this.PatientId = args[2].ToString();
            this.Title = this.ReportItem.Name;
        }

        protected override void ExecuteCancelCommand()
        {
            this.PopupUseCaseService.CloseChildUseCase(this);
        }
    }
}
