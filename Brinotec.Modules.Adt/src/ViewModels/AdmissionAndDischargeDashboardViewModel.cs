/*
 * Loads three dashboard data sets (ward bed statistics, incomplete chart statuses, and today's
 * admission/discharge client rows) through DataQueryService, and turns the ward and client data
 * into pie chart slices. Each refresh trigger (a notification from InpatientAdmissionDataProvider
 * after Initialize, the load command, a reload in ADS mode, and a division change) sets IsBusy and
 * starts the same three queries in the same order. Results arrive through observable
 * subscriptions. Only the admission/discharge query clears IsBusy, after it has built
 * AdsPieChartData from ClientModels. Two commands open the patient workspace or the admission
 * detail use case through PatientWorkspaceService, and PieChartData holds one slice's size and
 * label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// ViewModel for the AdmissionAndDischargeDashboardView.
    /// </summary>
    [Export]
    public class AdmissionAndDischargeDashboardViewModel : AdtViewModelBase
    {
        #region private fields
        /// <summary>
        /// Filled in place by the query handlers; the view watches these collections for changes
        /// rather than waiting for the properties to be replaced.
        /// </summary>
        private ObservableCollection<ClientModel> clientModels;
        private ObservableCollection<WardStatistics> statistics;
        private ObservableCollection<IncompleteChartStatus> statuses;
        private AdmissionDischargeDashboard admissionDischargeDashboardModel;
        /// <summary>
        /// Each pie field holds a List&lt;PieChartData&gt; that is replaced as a whole, so the
        /// property change notification is what refreshes the chart.
        /// </summary>
        private object adsPieChartData;
        private object wsPieChartData;
        private object icsPieChartData;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the AdmissionAndDischargeDashboardViewModel
        /// class.
        /// </summary>
        public AdmissionAndDischargeDashboardViewModel()
        {
            // Both commands take an untyped parameter; their handlers return without acting when
            // it is not the expected model type.
            this.OpenPatientWorkspaceCommand = new DelegateCommand<object>(this.OnOpenPatientWorkspace);
            this.ViewAdmissionDetailCommand = new DelegateCommand<object>(this.ExecuteViewAdmissionDetailCommand);
            this.ClientModels = new ObservableCollection<ClientModel>();
            this.Statistics = new ObservableCollection<WardStatistics>();
            this.Statuses = new ObservableCollection<IncompleteChartStatus>();
        }
        #endregion

        #region imports
        /// <summary>
        /// MEF fills these imports after the constructor runs, so they are still null inside the
        /// constructor.
        /// </summary>
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        [Import]
        public ISignalService SignalService { get; set; }
        #endregion

        #region ViewModelBase overrides

        /// <summary>
        /// Responsible for initializing the view-model.
        /// </summary>
        /// <param name="navigationContext">The navigation context representing this use case</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The base initialization runs before the subscription, and the notified value is
            // ignored. Every notification reruns all three queries.
            base.Initialize(navigationContext);
            InpatientAdmissionDataProvider.Subscribe(obs =>
            {
                this.IsBusy = true;
                this.GetWardStatistics();
                this.GetIncompleteChartStatus();
                this.GetAdmissionDischargeStats();
            });
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParameters)
        {
            this.IsBusy = true;
            this.GetWardStatistics();
            this.GetIncompleteChartStatus();
            this.GetAdmissionDischargeStats();
        }

        protected override void ExecuteReloadDataCommand(object mode)
        {
            // A mode that is not an AdtViewMode throws on this cast. Only ADS (the dashboard) mode triggers a
            // reload; any other mode leaves the data unchanged.
            var sMode = (AdtViewMode) mode;
            if (sMode != AdtViewMode.ADS) return;
            this.IsBusy = true;
            this.GetWardStatistics();
            this.GetIncompleteChartStatus();
            this.GetAdmissionDischargeStats();
        }
        #endregion

        /// <summary>
        /// A division change reloads every data set because the queries are scoped to the current
        /// division.
        /// </summary>
        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            this.IsBusy = true;
            this.GetWardStatistics();
            this.GetIncompleteChartStatus();
            this.GetAdmissionDischargeStats();
        }

        private void GetWardStatistics()
        {
            // Cleared before the query starts, so old rows disappear at once. New batches are
            // appended by the handler below.
            this.Statistics.Clear();
            this.DataQueryService.GetDataItems<WardStatistics>("WardLocationsConfiguration", "GetWardStatistics").Buffered(500).Subscribe(
               x =>
               {
                   // Each emitted batch is appended, so Statistics holds every delivered batch.
                   this.Statistics.AddRange(x);
               }, e => { }, () =>
               {
                   var wspie = new List<PieChartData>();
                   // The sums start from a double seed, so the percentage divisions below are
                   // floating point and not integer division.
                   var ocupd = this.Statistics.Select(x => x.OccupiedCount).Aggregate(0.00, (current, occupied) => current + occupied);
                   var oos = this.Statistics.Select(x => x.OutOfServiceCount).Aggregate(0.00, (current, outOfService) => current + outOfService);
                   var available = this.Statistics.Select(x => x.AvailableBedCount).Aggregate(0.00, (current, availableBeds) => current + availableBeds);

                   var total = ocupd + oos + available;

                   // A slice is added only for a positive count, which also means total is above
                   // zero whenever it is divided by. Example: occupied 30, out of service 2,
                   // available 8 give a total of 40, and the labels "Occupied 75.00%", "Out of
                   // Service 5.00%" and "Available 20.00%".
                   if (ocupd > 0)
                   {
                       var percent = (ocupd/total) * 100;
                       wspie.Add(new PieChartData { Category = "Occupied " + string.Format("{0:0.00}", percent) + "%", Value = ocupd });
                   }

                   if (oos > 0)
                   {
                       var percent = (oos / total) * 100;                       
                       wspie.Add(new PieChartData { Category = "Out of Service " + string.Format("{0:0.00}", percent) + "%", Value = oos });
                   }

                   if (available > 0)
                   {
                       var percent = (available / total)*100;
                       wspie.Add(new PieChartData { Category = "Available " + string.Format("{0:0.00}", percent) + "%", Value = available });
                   }

                   this.WsPieChartData = wspie;
               });
        }

        private void GetAdmissionDischargeStats()
        {
            // The query key is today's date written as month-day-year without leading zeros, so
            // the rows change when the day changes.
            this.DataQueryService.GetDataItem<List<ClientModel>>("AdmissionDischargeDashboard", DateTime.Today.ToString("M-d-yyyy"), true, 5).Subscribe(
               x =>
               {
                   // Cleared inside each emission, so ClientModels keeps only the most recent
                   // result.
                   this.ClientModels.Clear();
                   // An empty result becomes a single placeholder row so the grid shows a message.
                   // That row has no Service, so the Service != null filters in BuildAdsPieChartData leave it
                   // out of every pie total.
                   if (x.Count > 0)
                   {
                       this.ClientModels.AddRange(x);
                   }
                   else
                   {
                       this.ClientModels.Add(new ClientModel
                       {
                           ServiceName = "No data found"
                       });
                   }
               }, e =>
               {
                   // On error the pie is still rebuilt, from whatever ClientModels currently
                   // holds, which may be the previous day's or previous division's rows. The busy
                   // state is cleared so the view is not left waiting.
                   BuildAdsPieChartData();
                   this.IsBusy = false;
               }, () =>
               {
                   // The pie is built only after the admission/discharge query completes, so it
                   // reads the final ClientModels. IsBusy is cleared here or on error, so the busy state
                   // ends when this query finishes, regardless of the ward and chart-status
                   // queries.
                   BuildAdsPieChartData();
                   this.IsBusy = false;
               });

        }

        private void GetIncompleteChartStatus()
        {
            // Casting null to string makes the compiler pick the overload whose parameter is a
            // string. Errors are ignored and there is no completion handler, so Statuses keeps its
            // last contents on failure.
            this.DataQueryService.GetDataItems<IncompleteChartStatus>("IncompleteChartStatus", (string)null).Buffered(500).Subscribe(
               x =>
               {
                   // Unlike Statistics, this list is cleared on each batch, so only the latest
                   // batch remains, sorted by ID.
                   this.Statuses.Clear();
                   this.Statuses.AddRange(x.OrderBy(y => y.ID));
               }, e => { });

        }

        /// <summary>
        /// Splits the client rows by service: observation services, the service named NEWBORN, and
        /// all other services counted as admitted. Rows with no Service are skipped, and a missing
        /// RemainingCount adds zero.
        /// </summary>
        private void BuildAdsPieChartData()
        {
            var piedata = new List<PieChartData>();
            
            var obs = ClientModels.Where(x => x.Service != null && x.Service.IsObservation).Aggregate(0.00, (current, clientModel) => current + (clientModel.RemainingCount.HasValue ? clientModel.RemainingCount.Value : 0));
            var newborn = ClientModels.Where(x => x.Service != null && x.Service.Name == "NEWBORN").Aggregate(0.00, (current, clientModel) => current + (clientModel.RemainingCount.HasValue ? clientModel.RemainingCount.Value : 0));
            var admitted = ClientModels.Where(x => x.Service != null && !x.Service.IsObservation && x.Service.Name != "NEWBORN").Aggregate(0.00, (current, clientModel) => current + (clientModel.RemainingCount.HasValue ? clientModel.RemainingCount.Value : 0));

            var total = obs + newborn + admitted;

            // Slices appear in the order Observation, Admitted, Newborn, and only when positive.
            // Example: 3 observation, 12 admitted and 5 newborn give a total of 20, and the slices
            // read 15.00%, 60.00% and 25.00%.
            if (obs > 0)
            {
                var percent = (obs / total) * 100;
                piedata.Add(new PieChartData { Category = "Observation " + string.Format("{0:0.00}", percent) + "%", Value = obs });
            }

            if (admitted > 0)
            {
                var percent = (admitted / total) * 100;
                piedata.Add(new PieChartData { Category = "Admitted " + string.Format("{0:0.00}", percent) + "%", Value = admitted });
            }

            if (newborn > 0)
            {
                var percent = (newborn / total) * 100;
                piedata.Add(new PieChartData { Category = "Newborn " + string.Format("{0:0.00}", percent) + "%", Value = newborn });
            }

            this.AdsPieChartData = piedata;
        }

        #region public properties

        /// <summary>
        /// Replacing a collection raises a change notification, but the loaders mutate the existing
        /// instances. A replacement must therefore stay non-null before a query runs, because Clear
        /// and AddRange are called on it.
        /// </summary>
        public ObservableCollection<ClientModel> ClientModels
        {
            get { return this.clientModels; }
            set
            {
                this.clientModels = value;
                this.RaisePropertyChanged(() => this.ClientModels);
            }
        }

        public ObservableCollection<WardStatistics> Statistics
        {
            get { return this.statistics; }
            set
            {
                this.statistics = value;
                this.RaisePropertyChanged(() => this.Statistics);
            }
        }

        public ObservableCollection<IncompleteChartStatus> Statuses
        {
            get { return this.statuses; }
            set
            {
                this.statuses = value;
                this.RaisePropertyChanged(() => this.Statuses);
            }
        }

        public AdmissionDischargeDashboard AdmissionDischargeDashboardModel
        {
            get { return this.admissionDischargeDashboardModel; }
            set
            {
                this.admissionDischargeDashboardModel = value;
                this.RaisePropertyChanged(() => this.AdmissionDischargeDashboardModel);
            }
        }

        /// <summary>
        /// Typed as object so the view can bind any chart source. The loaders always assign a
        /// List&lt;PieChartData&gt;.
        /// </summary>
        public object AdsPieChartData
        {
            get { return this.adsPieChartData; }
            set
            {
                this.adsPieChartData = value;
                this.RaisePropertyChanged(() => this.AdsPieChartData);
            }
        }

        public object WsPieChartData
        {
            get { return this.wsPieChartData; }
            set
            {
                this.wsPieChartData = value;
                this.RaisePropertyChanged(() => this.WsPieChartData);
            }
        }

        public object IcsPieChartData
        {
            get { return this.icsPieChartData; }
            set
            {
                this.icsPieChartData = value;
                this.RaisePropertyChanged(() => this.IcsPieChartData);
            }
        }

        #endregion
        #region view interaction commands

        #region necessary to collapse patient banner

        public ICommand OpenPatientWorkspaceCommand
        {
            get; set;
        }

        /// <summary>
        /// Only a PatientSearch argument opens a workspace. The completion callback is empty, so
        /// the outcome of the open is not used here.
        /// </summary>
        protected virtual void OnOpenPatientWorkspace(object obj)
        {
            PatientSearch model = obj as PatientSearch;

            if (model == null) return;

            PatientWorkspaceService.OpenPatientWorkspace(model.ID, r =>
                                                              {
                                                              });
        }

        #endregion

        public ICommand ViewAdmissionDetailCommand { get; set; }
        /// <summary>
        /// Passes the admission and its current ward as query parameters to the detail view. The
        /// method needs CurrentWardLocation and Patient to be set on the admission, because both
        /// are dereferenced without a check.
        /// </summary>
        private void ExecuteViewAdmissionDetailCommand(object obj)
        {
            var model = obj as CurrentInpatientAdmission;
            if (model == null) return;
            var parms = new UriQuery() {
                { "InpatientAdmissionId", model.ID.ToString() }, 
                { "WardId", model.CurrentWardLocation.ID.ToString() } };
            PatientWorkspaceService.OpenPatientUseCase(model.Patient.ID, "PatientAdmissionDetailView", parms);
        }
        #endregion
    }

    /// <summary>
    /// One pie slice. Value is the raw count that sizes the slice, and Category is the label with
    /// its percentage already formatted by the view model. This class raises no change
    /// notifications, so slices are replaced by building a new list, not by editing existing
    /// slices.
    /// </summary>
    public class PieChartData
    {
        private double value;
        private string category;

        public double Value
        {
            get { return this.value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                }
            }
        }

        public string Category
        {
            get { return this.category; }
            set
            {
                if (this.category != value)
                {
                    this.category = value;
                }
            }
        }
    }
}
