/*
 * Backs a patient-scoped list of inpatient admissions. It loads a paged grid source for the
 * current patient and division, tracks the selected admission, and exposes commands to open an
 * admission's detail, print its A-Sheet, and cancel its admission or discharge. Initialize must
 * run first: it sets the starting editability, subscribes to status-change events for this
 * patient, and fetches the ADT parameters whose census lockout feeds the editability check in
 * SelectedAdmission. ExecuteLoadCommand builds the grid source on its first call and refreshes the
 * current page after that. Successful cancellations and matching status-change events both lead
 * back to that page refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Models;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Brinotec.Modules.Adt.Events;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Extensions;
using Microsoft.Practices.Prism;
using System.Globalization;
using Brinotec.Modules.Adt.Views;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientMovementsViewModel : PatientScopedViewModel
    {
        /// <summary>
        /// Created by the first ExecuteLoadCommand and null until then, which OnNavigatedTo and the
        /// status-change handler check before refreshing.
        /// </summary>
        private DataGridCollectionView<InpatientAdmission> dataSource;
        private InpatientAdmission selectedAdmission;

        /// <summary>
        /// Number of days after discharge during which an admission stays editable; it stays 0
        /// until the parameters query in Initialize returns a value.
        /// </summary>
        private long censusLockoutDays;
        private GarralinAdtParameters adtParameters;
        private bool isViewEditable;

        public PatientMovementsViewModel()
        {
            // Rows per grid page, passed to the DataGridCollectionView constructor when
            // ExecuteLoadCommand first builds DataSource.
            PageSize = 20;

            // The parameterised commands receive the admission as their command parameter, and
            // their can-execute checks look only at that argument, not at SelectedAdmission.
            ViewAdmissionDetailCommand = new DelegateCommand<InpatientAdmission>(ExecuteViewAdmissionDetailCommand, CanExecuteViewAdmissionDetailCommand);
            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            PrintASheetCommand = new DelegateCommand<InpatientAdmission>(ExecutePrintASheetCommand, CanExecutePrintASheetCommand);
            CancelPatientAdmissionCommand = new DelegateCommand<InpatientAdmission>(ExecuteCancelPatientAdmissionCommand, CanExecuteCancelPatientAdmissionCommand);
            CancelPatientDischargeCommand = new DelegateCommand<InpatientAdmission>(ExecuteCancelPatientDischargeCommand, CanExecuteCancelPatientDischargeCommand);
        }

        public DataGridCollectionView<InpatientAdmission> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        public int PageSize { get; set; }

        public InpatientAdmission SelectedAdmission
        {
            get { return selectedAdmission; }
            set
            {
                selectedAdmission = value;
                RaisePropertyChanged(() => SelectedAdmission);
                // Editability is recomputed only for discharged admissions; selecting an
                // undischarged admission or clearing the selection leaves IsViewEditable at its
                // previous value.
                if (value != null)
                {
                    if (value.DischargeDateTime.HasValue)
                    {
                        // Example: discharged at 10:00 on day D with a lockout of 3, the limit is
                        // 10:00 on D+3, which is later than midnight of D+3, so the admission is
                        // editable through D+3 and not from D+4 on; with a lockout of 0 it is
                        // editable only on the discharge day itself.
                        var dischargeDateTimePlusCensusLockOut = value.DischargeDateTime.Value.AddDays(CensusLockoutDays);
                        IsViewEditable = dischargeDateTimePlusCensusLockOut > DateTime.Today;
                    }
                }                
            }
        }

        public IEnumerable<FilterExpression<InpatientAdmission>> FilterExpressions
        {
            get
            {
                yield return null;
            }
        }

        public IEnumerable<ISortExpression> SortExpressions
        {
            get
            {
                // The only sort option, descending by ID so the highest IDs come first;
                // DefaultSortExpression returns this entry.
                yield return new SortExpression<InpatientAdmission, long>(
                    "Admission Date", x => x.ID, ListSortDirection.Descending);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            get { return SortExpressions.FirstOrDefault(); }
        }

        public long CensusLockoutDays
        {
            get
            {
                return censusLockoutDays;
            }
            set
            {
                censusLockoutDays = value;
                RaisePropertyChanged(() => CensusLockoutDays);
            }
        }

        public GarralinAdtParameters AdtParameters
        {
            get { return adtParameters; }
            set
            {
                adtParameters = value;
                RaisePropertyChanged(() => AdtParameters);
            }
        }
        
        public bool IsViewEditable
        {
            get { return isViewEditable; }
            set
            {
                isViewEditable = value;
                RaisePropertyChanged(() => IsViewEditable);
            }
        }

        public override string ToString()
        {
            return "Admissions";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // The starting editability comes from the same action permission that gates both
            // cancel commands; a later discharged selection overwrites it.
            IsViewEditable = ActionCatalog.CanExecute("CanViewSupervisorReports", null);

            // Only status changes for this view's PatientId reach the handler, and they arrive on
            // the UI thread; passing false keeps only a weak reference, so the aggregator does not
            // hold this view model alive.
            this.EventAggregator.Subscribe<InpatientStatusChanged>(OnInpatientStatusChangedEvent,
                   ThreadOption.UIThread, false, FilterPredicate);

            var adtParametersQuery = this.DataQueryService
                .GetDataItem<GarralinAdtParameters>("GarralinAdtParameters", this.AppContext.CurrentDivision.ID.ToString(), true, 5);

            // IsBusy is cleared in the completion callback, so the busy state lasts until the
            // query completes.
            IsBusy = true;
            adtParametersQuery.Subscribe(xlist =>
            {
                this.AdtParameters = xlist;
                // If no parameters come back, CensusLockoutDays keeps its current value.
                if (AdtParameters != null)
                {
                    CensusLockoutDays = AdtParameters.CensusLockoutDays;
                }
            },
            () => { this.IsBusy = false; });  
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // The first load builds the source on the UI dispatcher and signals OnCompleted once
            // the source exists; the refresh path below does not call OnCompleted.
            if (DataSource == null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        DataSource = new DataGridCollectionView<InpatientAdmission>("InpatientAdmissions", AppContext.CurrentDivision.ID,
                                                               PatientId, PageSize, null, DefaultSortExpression, this.PatientId);

                        if (loadParams.OnCompleted != null)
                            loadParams.OnCompleted();
                    });
            }
            else
            {
                // A refresh requested while the source is still loading is dropped, not queued.
                if (DataSource.IsBusy) return;
                // The page index is captured before dispatching, so the refresh reloads the page
                // the user was on, using the current PatientId.
                var currentPageIndex = DataSource.PageIndex;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    DataSource.Refresh(currentPageIndex, PatientId);		
                });
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Returning to the view reloads the existing source; before the first load there is
            // nothing to refresh.
            if (this.DataSource != null)
                this.DataSource.Refresh();
        }

        public ICommand ViewAdmissionDetailCommand { get; set; }
        public ICommand DoubleClickCommand { get; set; }
        public ICommand CancelPatientAdmissionCommand { get; set; }
        public ICommand CancelPatientDischargeCommand { get; set; }

        private void ExecuteViewAdmissionDetailCommand(InpatientAdmission selectedItem)
        {
            // Opens the detail use case for the admission's patient, with the same query shape as
            // OnDoubleClick; a null item is kept out by CanExecuteViewAdmissionDetailCommand
            // rather than checked here.
            string patientId = selectedItem.Patient.ID;
            UriQuery queryParameters =
                new UriQuery
                    {
                        {"InpatientAdmissionId", selectedItem.ID.ToString()},
                        {"WardId", selectedItem.WardLocation != null? selectedItem.WardLocation.ID.ToString(): "-1"}
                    };

            this.PatientWorkspaceService.OpenPatientUseCase(patientId, "PatientAdmissionDetailView", queryParameters);
        }

        /// <summary>
        /// This path checks the selection, and WardId falls back to "-1" as in the detail command.
        /// </summary>
        private void OnDoubleClick()
        {
            if (SelectedAdmission == null)
                return;

            string patientId = SelectedAdmission.Patient.ID;
            UriQuery queryParameters =
                new UriQuery
                    {
                        {"InpatientAdmissionId", SelectedAdmission.ID.ToString()},
                        {"WardId", SelectedAdmission.WardLocation != null? SelectedAdmission.WardLocation.ID.ToString(): "-1"}
                    };

            this.PatientWorkspaceService.OpenPatientUseCase(patientId, "PatientAdmissionDetailView", queryParameters);
        }

        public ICommand PrintASheetCommand { get; set; }

        private void ExecutePrintASheetCommand(InpatientAdmission selectedItem)
        {
            ReportItem item = new ReportItem()
                {
                    Name = "Print A-Sheet",
                    ReportName = "Brinotec.Modules.Adt.Reports.ASheetVista, Brinotec.Modules.Adt.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
                };

            // An item without an ID, with ID 0, or without a patient opens nothing.
            if (selectedItem == null || selectedItem.ID == 0 || selectedItem.Patient == null)
                return;

            // The popup receives the report description, the admission ID and the patient ID, in
            // that order.
            PopupUseCaseService.OpenChildUseCase<ADTReportViewer>("ADTReportViewer", new object[] { item, selectedItem.ID, selectedItem.Patient.ID });
        }

        private static bool CanExecuteViewAdmissionDetailCommand(InpatientAdmission selectedItem)
        {
            return selectedItem != null;
        }

        private static bool CanExecutePrintASheetCommand(InpatientAdmission selectedItem)
        {
            return selectedItem != null;
        }

        # region Cancel Admission

        private bool CanExecuteCancelPatientAdmissionCommand(InpatientAdmission selectedItem)
        {
            if (selectedItem == null) return false;
            // An admission that already has a discharge movement can only have its discharge
            // cancelled, so at most one of the two cancel commands is enabled for a given item,
            // and neither is enabled without the permission.
            if (selectedItem.DischargeCheckOutMovement != null) return false;

            return ActionCatalog.CanExecute("CanViewSupervisorReports", null);
        }

        private void ExecuteCancelPatientAdmissionCommand(InpatientAdmission selectedItem)
        {
            // The message identifies the admission and its current ward by invariant-culture ID
            // strings and carries the admission's own time; the Transaction code tells the
            // receiver which movement to cancel.
            CancelMovement message = new CancelMovement()
            {
                PatientId = selectedItem.Patient.ID,
                InpatientAdmissionId = selectedItem.ID.ToString(CultureInfo.InvariantCulture),
                WardLocationId = selectedItem.CurrentWardLocation.ID.ToString(CultureInfo.InvariantCulture),
                AdmissionDateTime = selectedItem.Datetime,
                Transaction = (int)CancelMovementToIndicate.Admission
            };

            var wardMessage = this.MessageService.Execute(message);

            // Busy is raised after the request is issued and cleared on completion, whatever the
            // outcome.
            IsBusy = true;
            wardMessage.Subscribe(resp =>
            {
                // Only the first response entry is inspected; any non-error result reloads the
                // grid, which refreshes the current page when DataSource already exists.
                if (resp[0].ResponseType != ResponseType.Error)
                    this.ExecuteLoadCommand(new DataLoadParameters() { RefreshCache = true });
            },
            () => { IsBusy = false; });
 
        }
        # endregion

        #region Cancel Discharge
        private bool CanExecuteCancelPatientDischargeCommand(InpatientAdmission selectedItem)
        {
            if (selectedItem == null) return false;
            if (selectedItem.DischargeCheckOutMovement == null) return false;

            return ActionCatalog.CanExecute("CanViewSupervisorReports", null);
        }

        void ExecuteCancelPatientDischargeCommand(InpatientAdmission selectedItem)
        {
            // An admission with a discharge movement but no discharge time sends nothing.
            if (selectedItem.DischargeDateTime == null) return;
          
            CancelMovement message = new CancelMovement()
            {
                PatientId = selectedItem.Patient.ID,
                InpatientAdmissionId = selectedItem.ID.ToString(CultureInfo.InvariantCulture),
                WardLocationId = selectedItem.CurrentWardLocation.ID.ToString(CultureInfo.InvariantCulture),
                AdmissionDateTime = selectedItem.DischargeDateTime.Value,
                Transaction = (int)CancelMovementToIndicate.Discharge
            };

            var wardMessage = this.MessageService.Execute(message);

            IsBusy = true;
            // Same completion handling as the admission cancellation: the busy flag clears on
            // completion, and a non-error first response triggers the reload.
            wardMessage.Subscribe(resp =>
            {
                if (resp[0].ResponseType != ResponseType.Error)
                    this.ExecuteLoadCommand(new DataLoadParameters() { RefreshCache = true });
            },
            () => { IsBusy = false; });   
        }
        #endregion
              
        public ICommand ViewIncompleteChartCommand { get; set; }


        public void OnInpatientStatusChangedEvent(InpatientStatusChanged e)
        {
            if (this.DataSource != null)
            {
                // Uses the same busy guard and page-preserving refresh as the refresh path in
                // ExecuteLoadCommand; events that arrive before the first load are ignored.
                if (this.DataSource.IsBusy) return;
                var currentPageIndex = this.DataSource.PageIndex;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.DataSource.Refresh(currentPageIndex, this.PatientId);
                });
            }            
        }

        public bool FilterPredicate(InpatientStatusChanged arg)
        {
            // Serves as the subscription filter in Initialize, so events for other patients never
            // trigger a refresh here.
            return (arg.PatientId == this.PatientId);
        }
    }
}
