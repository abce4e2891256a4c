/*
 * Drives a report popup. Initialize reads a ReportItem from the first argument and, when present,
 * report parameters from the next ones. For a "WaitingList" section these are clinics and
 * priorities; otherwise they are appointments, given either as a string array or as a single
 * value. Assigning ReportItem rebuilds the export formats offered from the report's ExportType
 * flags. ServerPath points to the report service beside the hosting package, and cancelling closes
 * the popup straight away.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    #region Usings

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Windows;

    using Brinotec.Common.Models;
    using Telerik.Reporting.Service;
    using Telerik.ReportViewer.Silverlight;

    #endregion

    /// <summary>
    /// View Model for the SchedulingReportViewModel
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SchedulingReportViewModel : ScheduleEditViewModelBase
    {
        #region Properties

        /// <summary>
        /// <see cref="ReportServiceClient" />
        /// </summary>
        [Import]
        public IReportServiceClientFactory ReportServiceClient { get; set; }

        /// <summary>
        /// Lists the export formats offered for the current report.
        /// </summary>
        private ObservableCollection<ExtensionInfo> reportingExtensions;
        /// <summary>
        /// <see cref="ReportingExtensions" />
        /// </summary>
        public ObservableCollection<ExtensionInfo> ReportingExtensions
        {
            get
            {
                return this.reportingExtensions;
            }
            set
            {
                this.reportingExtensions = value;
                this.RaisePropertyChanged(() => this.ReportingExtensions);
            }
        }

        public System.Uri ServerPath
        {
            get
            {
                // Derives the report service address from the host's own address, e.g.
                // ".../ClientBin/Brinotec.Client.xap" becomes ".../ReportService1.svc"; a host
                // path in any other form is left unchanged.
                return new System.Uri(Application.Current.Host.Source.AbsoluteUri.Replace("ClientBin/Brinotec.Client.xap", "ReportService1.svc"), System.UriKind.Absolute);
            }
        }

        /// <summary>
        /// <see cref="ReportItem"/>
        /// </summary>
        private ReportItem reportItem;
        /// <summary>
        /// Setting this property also rebuilds ReportingExtensions from the new report's flags.
        /// </summary>
        public ReportItem ReportItem
        {
            get
            {
                return this.reportItem;
            }
            set
            {
                this.reportItem = value;
                this.RaisePropertyChanged(() => this.ReportItem);

                // Initialize any additional collections based on value
                OnReportItemChanged(value);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulingReportViewModel" /> class
        /// </summary>
        public SchedulingReportViewModel()
        {
            // The collection is created up front so that OnReportItemChanged can clear it instead
            // of replacing it.
            ReportingExtensions = new ObservableCollection<ExtensionInfo>();

            // These start empty, while WaitingListPriorities stays null unless a waiting-list
            // report sets it.
            Appointments = new List<object>();
            Clinics = new List<object>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Handles initializing any additional data collections based on a change to the passed ReportItem
        /// </summary>
        /// <param name="report">The report contianing initialization info.</param>
        private void OnReportItemChanged(ReportItem report)
        {
            // A null report leaves the previous formats in place.
            if (report == null)
            {
                return;
            }

            // Clearing first keeps formats from the previously assigned report from carrying over.
            this.ReportingExtensions.Clear();

            // ExportType is tested flag by flag, so Pdf|Csv yields PDF then CSV, always in this
            // fixed order.
            if (report.ExportType.HasFlag(ReportExportType.Pdf))
            {
                this.ReportingExtensions.Add(new ExtensionInfo { Name = "PDF", LocalizedName = "PDF" });
            }

            if (report.ExportType.HasFlag(ReportExportType.Excel))
            {
                this.ReportingExtensions.Add(new ExtensionInfo { Name = "XLS", LocalizedName = "Microsoft Excel 97 or later" });
            }

            if (report.ExportType.HasFlag(ReportExportType.Csv))
            {
                this.ReportingExtensions.Add(new ExtensionInfo { Name = "CSV", LocalizedName = "CSV" });
            }

            if (report.ExportType.HasFlag(ReportExportType.Rtf))
            {
                this.ReportingExtensions.Add(new ExtensionInfo { Name = "RTF", LocalizedName = "Rich Text Format" });
            }
            
            if (report.ExportType.HasFlag(ReportExportType.Image))
            {
                // The Image flag is offered under the name IMAGE and shown as TIFF.
                this.ReportingExtensions.Add(new ExtensionInfo { Name = "IMAGE", LocalizedName = "TIFF" });
            }

            // The property is raised once after all additions so that bindings on the property
            // itself re-read the collection.
            this.RaisePropertyChanged(() => this.ReportingExtensions);
        }

        public List<object> Appointments { get; set; }

        public List<object> Clinics { get; set; }

        public List<object> WaitingListPriorities { get; set; }

        public bool IsWellness { get; set; }

        /// <summary>
        /// <see cref="BaseViewModel.Initialize"/> 
        /// </summary>
        public override void Initialize(params object[] args)
        {
            // This flag is reset on every Initialize, and nothing in this class sets it to true.
            this.IsWellness = false;

            // The first argument must be a ReportItem, or the cast throws.
            this.ReportItem = (ReportItem)args[0];

            if (args.Length >= 2)
            {
                // Using "as" yields null when the second argument is not a string array.
                var values = args[1] as string[];
                if (this.ReportItem.Section != null && this.ReportItem.Section.Name.Equals("WaitingList"))
                {
                    this.Clinics = new List<object>();
                    foreach (var value in values)
                    {
                        this.Clinics.Add(value);
                    }

                    // For waiting-list reports, the third argument carries the priorities.
                    var priorityArgs = args[2] as string[];
                    this.WaitingListPriorities = new List<object>();
                    foreach (var value in priorityArgs)
                    {
                        this.WaitingListPriorities.Add(value);
                    }
                }
                else
                {
                    this.Appointments = new List<object>();
                    // A single value becomes the only appointment; for example, args[1] = "A1" is
                    // a string, not a string array, so Appointments ends up as ["A1"].
                    if (values == null)
                    {
                        this.Appointments.Add(args[1]);
                    }
                    else
                    {
                        foreach (var value in values)
                        {
                            this.Appointments.Add(value);
                        }
                    }
                }
            }

            // The popup title comes from the report's name.
            this.Title = this.ReportItem.Name;
        }

        /// <summary>
        /// <see cref="BaseViewModel.ExecuteCancelCommand"/> 
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            // The popup closes without confirmation because this view keeps no edits to lose.
            this.PopupUseCaseService.CloseChildUseCase(this);
        }

        #endregion
    }
}
