/*
 * Shows discharged inpatient admissions for the current division in a paged grid, with ward and
 * date filter groups, sort choices, and commands to cancel a discharge, print a sheet or open the
 * admission's detail. Loading or a division change builds a new DataGridCollectionView against the
 * discharged-movements endpoint, and each item it loads has its health record number remapped to
 * the current division. The ward filter group is rebuilt from the shared State wards when the
 * state loads and again whenever State fires the registered WardsLoadedCommand. Navigation, a
 * reload in discharge-list mode and InpatientStatusChanged events refresh the existing view
 * instead of rebuilding it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Views;
using Brinotec.Common.Messages;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System.Collections.ObjectModel;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    public class AdtDischargeViewModel : AdtViewModelBase
    {
        private List<InpatientAdmission> _inpatientAdmissions;
        private ObservableCollection<InpatientAdmission> _filteredInpatientAdmissions;
        private int _pageSize;
        private DataGridCollectionView<InpatientAdmission> _dataSource;
        /// <summary>
        /// Lower bounds for the 14- and 30-day filters; they are set once in the constructor and
        /// stay fixed for the life of the instance.
        /// </summary>
        private DateTime lastTwoWeeks;
        private DateTime lastThirtyDays;
        /// <summary>
        /// Ward filter group: a placeholder from the constructor, replaced by GetWardsFromState and
        /// set to null on a division change.
        /// </summary>
        private FilterExpression<InpatientAdmission> wardFilter;
        /// <summary>
        /// Built by hand in the constructor and exposed through DatePredicate.
        /// </summary>
        private Expression<Func<InpatientAdmission, bool>> _datePredicate;

        public AdtDischargeViewModel()
        {
            // If today is day D, lastTwoWeeks is D-14 at 00:01, so a discharge stamped exactly at
            // midnight that day falls outside the window, as with the Today filter's 00:01 start.
            var lastTwoWeeksTime = DateTime.Today.AddDays(-14);
            var lastThirtyDaysTime = DateTime.Today.AddDays(-30);
            lastTwoWeeks = lastTwoWeeksTime.AddMinutes(1);
            lastThirtyDays = lastThirtyDaysTime.AddMinutes(1);

            // Builds x => x.DischargeDateTime.HasValue && x.DischargeDateTime.Value ==
            // DateTime.Today; AndAlso short-circuits, so Value is never read on a null date, and
            // Today is a property access inside the tree, read each time the predicate runs.
            var param = Expression.Parameter(typeof(InpatientAdmission), "x");
            _datePredicate =
                Expression.Lambda<Func<InpatientAdmission, bool>>
                    (Expression.AndAlso(
                        Expression.Property(Expression.Property(param, typeof(InpatientAdmission).GetProperty("DischargeDateTime")),
                                                typeof(Nullable<DateTime>).GetProperty("HasValue")),
                        Expression.Equal(
                            Expression.Property(Expression.Property(param, typeof(InpatientAdmission).GetProperty("DischargeDateTime")),
                                                        typeof(Nullable<DateTime>).GetProperty("Value")),
                            Expression.Property(null, typeof(DateTime), "Today"))), param);



            InpatientAdmissions = new List<InpatientAdmission>();
            FilteredInpatientAdmissions = new ObservableCollection<InpatientAdmission>();

            // Passed to every DataGridCollectionView this class creates.
            PageSize = 16;

            CancelPatientDischargeCommand = new DelegateCommand<InpatientAdmission>(ExecuteCancelPatientDischargeCommand, CanExecuteCancelPatientDischargeCommand);
            PrintASheetCommand = new DelegateCommand<object>(ExecutePrintASheetCommand, CanExecutePrintASheetCommand);
            ViewAdmissionDetailCommand =new DelegateCommand<object>(ExecuteViewAdmissionDetailCommand, CanExecuteViewAdmissionDetailCommand);

            // Has no ward options until GetWardsFromState runs from OnAdtStateLoaded.
            wardFilter = new FilterExpression<InpatientAdmission>("Ward", null, FilterMode.Exclusive);
            // Registered into State's composite command in OnAdtStateLoaded, so the ward list is
            // rebuilt whenever State reports wards loaded.
            WardsLoadedCommand = new DelegateCommand(GetWardsFromState);

        }


        /// <summary>
        /// MEF import; in this class it is used only to open the admission detail view.
        /// </summary>
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }


        #region Public Properties

        public List<InpatientAdmission> InpatientAdmissions
        {
            get
            {
                return _inpatientAdmissions;
            }

            set
            {
                _inpatientAdmissions = value;
                RaisePropertyChanged(() => InpatientAdmissions);
            }
        }

        public ObservableCollection<InpatientAdmission> FilteredInpatientAdmissions
        {
            get
            {
                return _filteredInpatientAdmissions;
            }

            set
            {
                _filteredInpatientAdmissions = value;
                RaisePropertyChanged(() => FilteredInpatientAdmissions);
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                RaisePropertyChanged(() => PageSize);
            }
        }



        public DataGridCollectionView<InpatientAdmission> DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        protected override void OnAdtStateLoaded()
        {
            base.OnAdtStateLoaded();
            // Wards are read at once, and the registration below repeats the rebuild whenever
            // State loads wards later.
            GetWardsFromState();

            State.WardsLoadedCommand.RegisterCommand(WardsLoadedCommand);
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Prism delivers the event on the UI thread, and passing false keeps only a weak
            // reference to this subscriber.
            EventAggregator.Subscribe<InpatientStatusChanged>(this.OnInpatientStatusChangedEvent, ThreadOption.UIThread, false);
        }


        // called when we need to reload the list
        protected override void ExecuteLoadCommand(DataLoadParameters loadParameters)
        {
            // The loadParameters argument is not read; every call builds a fresh view, so the
            // RefreshCache flag sent after a cancel changes nothing here.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                RaisePropertyChanged(() => FilterExpressions);

                // DefaultSortExpression is the first sort entry, discharge date descending, so a
                // new view starts newest first.
                DataSource = new DataGridCollectionView<InpatientAdmission>("InpatientAdmissions/GetDischargedMovements",
                    AppContext.CurrentDivision.ID, null,PageSize, null, DefaultSortExpression, new object[] { "search" });

                // Hooked on every new view so each loaded admission gets the division's record
                // number.
                DataSource.ItemLoaded += DataSourceItemLoaded;
            });
        }

        // called when the division is changed
        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // Until GetWardsFromState runs again, FilterExpressions yields null in the ward
                // slot.
                wardFilter = null;
                RaisePropertyChanged(() => FilterExpressions);
                // The old view is unhooked before being replaced, so only the current view's loads
                // trigger the mapping.
                if (DataSource != null)
                    DataSource.ItemLoaded -= DataSourceItemLoaded;

                DataSource = new DataGridCollectionView<InpatientAdmission>("InpatientAdmissions/GetDischargedMovements",
                    AppContext.CurrentDivision.ID, null, PageSize, null, DefaultSortExpression, new object[] { "search" });

                DataSource.ItemLoaded += DataSourceItemLoaded;
            });
        }

        // called when we navigate to it, we might have to reload it.
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // this reloads us.
            if (DataSource != null)
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Refresh reuses the current view and filters; with no view yet, nothing
                        // happens until the load command creates one.
                        DataSource.Refresh();
                    });

            base.OnNavigatedTo(navigationContext);
        }

        protected override void ExecuteReloadDataCommand(object mode)
        {
            // The unboxing cast throws InvalidCastException if mode is not an AdtViewMode; other
            // modes are ignored.
            if ((AdtViewMode)mode == AdtViewMode.DischargeList)
            {
                if (DataSource != null)
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            DataSource.Refresh();
                        });
            }

        }

        private void DataSourceItemLoaded(object sender, ItemLoadedEventArgs e)
        {
            // The handler's argument is cast straight to InpatientAdmission, so any other item
            // type throws here.
            var model = ((InpatientAdmission)e.Item);

            // Mapping Health Record Number to the current division
            var currentHRN =
                model.Patient.HealthRecordNumbers.FirstOrDefault(
                    x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString());
            if (currentHRN != null)
                model.Patient.HealthRecordNumber = currentHRN.RecordNumber;

        }

        #endregion

        #region Filter Expressions

        public IEnumerable<FilterExpression<InpatientAdmission>> FilterExpressions
        {
            get
            {
                // Ward group first, then the date group; both use Exclusive mode.
                yield return wardFilter;
                // The date group is rebuilt on each enumeration. For day D, Today covers D 00:01
                // to D 23:59:59; Last 14 Days runs from lastTwoWeeks to the same upper bound,
                // which is recomputed on every enumeration while the lower bound stays fixed. All
                // has a null predicate.
                yield return new FilterExpression<InpatientAdmission>("Date", null, FilterMode.Exclusive)
                                                .Add(new FilterExpression<InpatientAdmission>("All", null, FilterMode.Exclusive))
                                                .Add(new FilterExpression<InpatientAdmission>("Today", x => (x.DischargeDateTime != null
                                                                    && (x.DischargeDateTime >= DateTime.Today.AddMinutes(1) &&
                                                                        x.DischargeDateTime <= DateTime.Today.AddDays(1).AddSeconds(-1))), FilterMode.Exclusive))
                                                .Add(new FilterExpression<InpatientAdmission>("Last 14 Days", x => (x.DischargeDateTime != null
                                                                    && (x.DischargeDateTime >= lastTwoWeeks &&
                                                                        x.DischargeDateTime <= DateTime.Today.AddDays(1).AddSeconds(-1))), FilterMode.Exclusive))
                                                .Add(new FilterExpression<InpatientAdmission>("Last 30 Days", x => (x.DischargeDateTime != null
                                                                    && (x.DischargeDateTime >= lastThirtyDays &&
                                                                        x.DischargeDateTime <= DateTime.Today.AddDays(1).AddSeconds(-1))), FilterMode.Exclusive));
            }
        }

        /// <summary>
        /// The setter swaps the predicate without raising PropertyChanged.
        /// </summary>
        public Expression<Func<InpatientAdmission, bool>> DatePredicate
        {
            get { return _datePredicate; }
            set { _datePredicate = value; }
        }

        /// <summary>
        /// Entry order matters because DefaultSortExpression takes the first one.
        /// </summary>
        public IEnumerable<ISortExpression> SortExpressions
        {
            get
            {
                yield return new SortExpression<InpatientAdmission, DateTime?>("Discharge Date Desc", x => x.DischargeDateTime, ListSortDirection.Descending);
                yield return new SortExpression<InpatientAdmission, DateTime?>("Discharge Date Asc", x => x.DischargeDateTime, ListSortDirection.Ascending);
                yield return new SortExpression<InpatientAdmission, string>("Patient", x => x.Patient.ActualName, ListSortDirection.Ascending);
                yield return new SortExpression<InpatientAdmission, string>("Ward", x => x.WardAtDischarge, ListSortDirection.Ascending);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            // Each call re-runs the iterator and returns a new instance.
            get { return SortExpressions.FirstOrDefault(); }
        }
        #endregion

        #region Public Commands

        public ICommand CancelPatientDischargeCommand { get; set; }
        public ICommand ViewAdmissionDetailCommand { get; set; }
        public ICommand PrintASheetCommand { get; set; }
        public ICommand WardsLoadedCommand { get; set; }

        #endregion

        #region Command Logic

        private bool CanExecutePrintASheetCommand(object obj)
        {
            return true;
        }

        /// <summary>
        /// Needs a selected admission that has a discharge check-out movement, plus the
        /// "CanViewSupervisorReports" action permission.
        /// </summary>
        private bool CanExecuteCancelPatientDischargeCommand(InpatientAdmission selectedItem)
        {
            if (selectedItem == null)
                return false;
            if (!selectedItem.DischargeCheckOutMovement.HasValue)
                return false;

            return this.ActionCatalog.CanExecute("CanViewSupervisorReports");
        }

        private static bool CanExecuteViewAdmissionDetailCommand(object obj)
        {
            return true;
        }

        private void ExecutePrintASheetCommand(object obj)
        {
            // ReportName is an assembly-qualified type name handed to the report viewer together
            // with the admission and patient IDs.
            var reportItem = new ReportItem
            {
                Name = "Print A-Sheet",
                ReportName = "Brinotec.Modules.Adt.Reports.ASheetVista, Brinotec.Modules.Adt.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
            };

            var selectedItem = obj as InpatientAdmission;
            // The parameter arrives as object; non-admissions or admissions without a patient are
            // ignored.
            if (selectedItem == null || selectedItem.Patient == null)
                return;

            PopupUseCaseService.OpenChildUseCase<ADTReportViewer>("ADTReportViewer", reportItem, selectedItem.ID, selectedItem.Patient.ID);
        }

        private void ExecuteCancelPatientDischargeCommand(InpatientAdmission selectedItem)
        {
            // CanExecute checked DischargeCheckOutMovement, while this step needs
            // DischargeDateTime, so both are tested before a message is built.
            if (!selectedItem.DischargeDateTime.HasValue)
                return;

            // IDs are formatted with the invariant culture so the message text does not depend on
            // the user's locale; the discharge time goes into AdmissionDateTime.
            var message = new CancelMovement
            {
                PatientId = selectedItem.Patient.ID,
                InpatientAdmissionId = selectedItem.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
                WardLocationId = selectedItem.CurrentWardLocation.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
                AdmissionDateTime = selectedItem.DischargeDateTime.Value,
                Transaction = CancelMovement.TransactionType.Discharge

            };

            var messageList = MessageService.Execute(new IMessage[] { message });
            // The grid is marked busy before subscribing and cleared by both the error and
            // completion callbacks.
            DataSource.IsBusy = true;
            messageList.Subscribe(resp =>
            {
                // Only one message is sent, so resp[0] is its response; unless that response
                // failed, the whole view is rebuilt.
                if (resp[0].ResponseType != ResponseType.Failed)
                {
                    ExecuteLoadCommand(new DataLoadParameters { RefreshCache = true });
                }
            }, ex =>
            {
                DataSource.IsBusy = false;
            }, () =>
            {
                DataSource.IsBusy = false;
            });
        }

        private void ExecuteViewAdmissionDetailCommand(object obj)
        {
            // The query carries the admission and ward IDs, plus ReturnUri so the detail view can
            // navigate back here.
            var admission = obj as InpatientAdmission;

            if (admission == null)
                return;

            var patientId = admission.Patient.ID;
            var uri = new UriQuery
                          {
                              {"InpatientAdmissionId", admission.ID.ToString()},
                              {"WardId", admission.CurrentWardLocation.ID.ToString()},
                              {"ReturnUri", "AdtDischargeView"}
                          };

            PatientWorkspaceService.OpenPatientUseCase(patientId, "PatientAdmissionDetailView", uri);
        }


        #endregion

        #region MEF Events

        private void GetWardsFromState()
        {
            // The group is rebuilt from scratch, so repeated ward loads never duplicate options;
            // "All" has a null predicate.
            wardFilter = new FilterExpression<InpatientAdmission>("Ward", null, FilterMode.Exclusive);
            wardFilter.Add(new FilterExpression<InpatientAdmission>("All", null, FilterMode.Exclusive));

            foreach (var ward in State.Wards)
            {
                // Copying to a local gives each lambda its own ward name; each option is Inclusive
                // and matches WardAtDischarge by name.
                var name = ward.Name;
                wardFilter.Add(new FilterExpression<InpatientAdmission>(name, x => (x.WardAtDischarge == name), FilterMode.Inclusive));
            }

            // Tells bindings to re-read both filter groups with the new ward list.
            this.RaisePropertyChanged(() => FilterExpressions);
        }

        public void OnInpatientStatusChangedEvent(InpatientStatusChanged e)
        {
            // Refreshes only while the discharge list is shown, a view exists and no cancel is in
            // flight; a successful cancel reloads the view on its own.
            if (this.State.CurrentViewMode == AdtViewMode.DischargeList && this.DataSource != null && !this.DataSource.IsBusy)
            {
                this.DataSource.Refresh();
            }

        }
        #endregion

    }
}
