/*
 * Backs the report viewer screen: on each navigation it fetches the report chosen in the list
 * through IReportSelector, and setting ReportItem rebuilds the export formats offered from the
 * report's ExportType flags. A new instance is created for each import and KeepAlive is false, so
 * state does not carry over between opened reports. A division change closes the viewer by running
 * the cancel path, which navigates back.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.Regions;
using Telerik.Reporting.Service;
using Telerik.ReportViewer.Silverlight;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Events;
using System.Diagnostics.Contracts;

namespace Brinotec.Modules.Reports.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportViewerModel : NavigationAwareViewModel
    {
        public ReportViewerModel()
        {
            KeepAlive = false;
            ReportingExtensions = new ObservableCollection<ExtensionInfo>();
        }

        [Import]
        public IReportServiceClientFactory ReportServiceClient { get; set; }

        [Import]
        public IReportSelector ReportSelector { get; set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The selector is the shared list view model, which records the clicked report before
            // opening this viewer; assigning through the property also refreshes
            // ReportingExtensions.
            this.ReportItem = ReportSelector.GetSelectedReportItem();

        }

        public ObservableCollection<ExtensionInfo> ReportingExtensions { get; set; }
        
        public Uri ServerPath
        {
            get
            {
                // Without a host source there is no address to derive, so null is returned.
                if (Application.Current.Host.Source != null)
                {
                    // The service URI is built by text replacement on the host source: a source
                    // ending in ClientBin/Brinotec.Client.xap yields the same URI ending in
                    // ReportService1.svc, and if that text is absent the source URI comes back
                    // unchanged.
                    return new Uri(Application.Current.Host.Source.AbsoluteUri.Replace("ClientBin/Brinotec.Client.xap", "ReportService1.svc"));
                }
                return null;
            }
        }

        private ReportItem reportItem;
        public ReportItem ReportItem
        {
            get { return this.reportItem; }
            set
            {
                this.reportItem = value;
                RaisePropertyChanged(() => ReportItem);
                OnReportItemChanged(value);
            }
        }



        private void OnReportItemChanged(ReportItem report)
        {
            // A null report leaves the previous format list untouched.
            if (report == null)
                return;

            // Entries are added in a fixed order, PDF, XLS, CSV, RTF then TIFF; for ExportType Pdf
            // | Csv the list ends up holding PDF and CSV only.
            ReportingExtensions.Clear();
            if (report.ExportType.HasFlag(Common.Models.ReportExportType.Pdf))
                ReportingExtensions.Add(new ExtensionInfo { Name = "PDF", LocalizedName = "PDF" });

            if (report.ExportType.HasFlag(Common.Models.ReportExportType.Xls))
                ReportingExtensions.Add(new ExtensionInfo { Name = "XLS", LocalizedName = "Microsoft Excel 97 or later" });

            if (report.ExportType.HasFlag(Common.Models.ReportExportType.Csv))
                ReportingExtensions.Add(new ExtensionInfo { Name = "CSV", LocalizedName = "CSV" });

            if (report.ExportType.HasFlag(Common.Models.ReportExportType.Rtf))
                ReportingExtensions.Add(new ExtensionInfo { Name = "RTF", LocalizedName = "Rich Text Format" });

            // The TIFF flag is offered under the extension name IMAGE.
            if (report.ExportType.HasFlag(Common.Models.ReportExportType.Tiff))
                ReportingExtensions.Add(new ExtensionInfo { Name = "IMAGE", LocalizedName = "TIFF" });

            RaisePropertyChanged(() => ReportingExtensions);
        }


        public override void Initialize(NavigationContext navigationContext)
        {
            EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
        }

        protected override void ExecuteCancelCommand()
        {
            this.KeepAlive = false;
            this.GoBack();
        }

        public void OnDivisionChanged(DivisionChangedEvent args)
        {
            ExecuteCancelCommand();
        }
    }


    public interface IReportSelector
    {
        ReportItem GetSelectedReportItem();
    }
}
