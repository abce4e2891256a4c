/*
 * Shows the current division's inpatient admissions in a paged, sortable grid and lets the user
 * act on a selected admission. The grid's data source is built on the UI dispatcher from the
 * division ID, page size and default sort, and each loaded row gets the health record number for
 * that division. Ward filters come from the shared ADT state, both when the state loads and
 * whenever its wards-loaded composite command fires. Row commands either open a popup use case,
 * open the patient workspace, or send a toggle message and refresh the grid on success. Division
 * changes rebuild the data source, and status-change events and reload requests refresh it.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// Exported through MEF so the view can be composed with this view model and its imported
    /// services.
    /// </summary>
    [Export()]
    public class AdtListViewModel : AdtViewModelBase
    {
        #region Constructor
        public AdtListViewModel()
        {
            // Both admission collections start empty rather than null so bindings never see a null
            // source.
            InpatientAdmissions = new List<CurrentInpatientAdmission>();
            FilteredInpatientAdmissions = new ObservableCollection<CurrentInpatientAdmission>();
            // Read only when a data source is created, so a later change takes effect at the next
            // load or division change.
            PageSize = 16;

            #region Commands
            PrintASheetCommand = new DelegateCommand<object>(ExecutePrintASheetCommand, CanExecutePrintASheetCommand);
            TransferWardCommand = new DelegateCommand<object>(ExecuteTransferWardCommand, CanExecuteTransferWardCommand);
            TransferSpecialityCommand = new DelegateCommand<object>(ExecuteTransferSpecialityCommand, CanExecuteTransferTreatingSpecialityCommand);
            TransferBedCommand = new DelegateCommand<object>(ExecuteTransferBedCommand, CanExecuteTransferBedCommand);
            TransferProviderCommand = new DelegateCommand<object>(ExecuteTransferProviderCommand, CanExecuteTransferProviderCommand);
            DischargePatientCommand = new DelegateCommand<object>(ExecuteDischargePatientCommand, CaneExecuteDischargeCommand);
            ViewAdmissionDetailCommand = new DelegateCommand<object>(ExecuteViewAdmissionDetailCommand, CanExecuteViewAdmissionDetailCommand);
            ToggleSeriouslyIllCommand = new DelegateCommand<object>(ExecuteToggleSeriouslyIllCommand, CanExecuteToggleSeriouslyIllCommand);
            ToggleDoNotResuscitateCommand = new DelegateCommand<object>(ExecuteToggleDoNotResuscitateCommand, CanExecuteToggleDoNotResuscitateCommand);
            // Placeholder with no child filters until the ward list is available from the state.
            wardFilter = new FilterExpression<CurrentInpatientAdmission>("Ward", null, FilterMode.Exclusive);

            // Registered with the state's wards-loaded composite command in OnAdtStateLoaded, so
            // each later ward load rebuilds the ward filter.
            WardsLoadedCommand = new DelegateCommand(GetWardsFromState);
            #endregion
        }

        #endregion

        #region Properties
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        private List<CurrentInpatientAdmission> inpatientAdmissions;
        public List<CurrentInpatientAdmission> InpatientAdmissions
        {
            get { return inpatientAdmissions; }
            set
            {
                inpatientAdmissions = value;
                RaisePropertyChanged(() => InpatientAdmissions);
            }
        }

        private ObservableCollection<CurrentInpatientAdmission> filteredInpatientAdmissions;
        public ObservableCollection<CurrentInpatientAdmission> FilteredInpatientAdmissions
        {
            get { return filteredInpatientAdmissions; }
            set
            {
                filteredInpatientAdmissions = value;
                RaisePropertyChanged(() => FilteredInpatientAdmissions);
            }
        }

        /// <summary>
        /// Page size for the data source, sixteen by default.
        /// </summary>
        private int pageSize;
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                RaisePropertyChanged(() => PageSize);
            }
        }
        /// <summary>
        /// Paged view the grid binds to, replaced on each load and each division change.
        /// </summary>
        private Client.Infrastructure.DataGridCollectionView<CurrentInpatientAdmission> dataSource;
        public Client.Infrastructure.DataGridCollectionView<CurrentInpatientAdmission> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }
        #endregion

        #region Data Loading

        /// <summary>
        /// Builds the ward filter from wards already in the state, then registers for later ward
        /// loads; without the registration the filter would keep its first ward list.
        /// </summary>
        protected override void OnAdtStateLoaded()
        {
            base.OnAdtStateLoaded();
            GetWardsFromState();
            this.State.WardsLoadedCommand.RegisterCommand(this.WardsLoadedCommand);
        }

        /// <summary>
        /// Prism's UI thread option delivers status events on the UI thread, and the false flag
        /// keeps only a weak reference to this subscriber.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            EventAggregator.Subscribe<InpatientStatusChanged>(OnInpatientStatusChangedEvent, ThreadOption.UIThread, false);
        }

        protected override void ExecuteLoadCommand(Client.Infrastructure.ViewModel.DataLoadParameters loadParameters)
        {

            // The data source is built on the UI dispatcher because the grid binds to it and
            // raises change notifications.
            Deployment.Current.Dispatcher.BeginInvoke
            (
                () =>
                {
                    // Keyed by entity name and current division ID, so rows come from that
                    // division only, sorted by patient name by default.
                    this.DataSource = new DataGridCollectionView<CurrentInpatientAdmission>("CurrentInpatientAdmission", AppContext.CurrentDivision.ID, null, this.PageSize, null, this.DefaultSortExpression);
                    this.DataSource.ItemLoaded += new ItemLoadedEventHandler(DataSourceItemLoaded);
                }
            );

        }

        /// <summary>
        /// Clears the ward filter, because the old wards belong to the previous division. It then
        /// detaches the row handler from the old source before replacing it, so rows from the old
        /// source no longer fill in record numbers.
        /// </summary>
        public override void OnDivisionChanged(Client.Infrastructure.Events.DivisionChangedEvent args)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                wardFilter = null;
                RaisePropertyChanged(() => FilterExpressions);
                if (DataSource != null)
                    DataSource.ItemLoaded -= new ItemLoadedEventHandler(DataSourceItemLoaded);
                DataSource = new DataGridCollectionView<CurrentInpatientAdmission>("CurrentInpatientAdmission", AppContext.CurrentDivision.ID, null, this.PageSize, null, this.DefaultSortExpression);
                DataSource.ItemLoaded += new ItemLoadedEventHandler(DataSourceItemLoaded);

            });
        }

        /// <summary>
        /// Returning to the list refreshes existing data, but a source is only created by the load
        /// command or a division change.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (DataSource != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(
                    () => DataSource.Refresh()
                );
            }

            base.OnNavigatedTo(navigationContext);
        }

        /// <summary>
        /// Only a reload aimed at the list mode refreshes this grid; other modes are ignored here.
        /// </summary>
        protected override void ExecuteReloadDataCommand(object mode)
        {
            if ((AdtViewMode)mode == AdtViewMode.List && DataSource != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(
                () => DataSource.Refresh()
                );
            }
        }

        /// <summary>
        /// Runs for each row the data source loads and copies into the patient's HealthRecordNumber
        /// the record number whose facility matches the current division.
        /// </summary>
        void DataSourceItemLoaded(object sender, ItemLoadedEventArgs e)
        {
            var inpatientAdmission = (CurrentInpatientAdmission)e.Item;

            // Facility IDs are strings, so the division ID is converted for the match; for
            // example, division 7 matches a facility ID of "7". Without a match the patient's
            // value is left as it was.
            var hrn = inpatientAdmission.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString());

            if (hrn != null)
                inpatientAdmission.Patient.HealthRecordNumber = hrn.RecordNumber;
        }

        /// <summary>
        /// Yields exactly one element, the ward filter, whose children are the choices shown.
        /// </summary>
        public IEnumerable<FilterExpression<CurrentInpatientAdmission>> FilterExpressions
        {
            get
            {
                yield return wardFilter;
                
            }

        }

        /// <summary>
        /// The order matters: DefaultSortExpression takes the first entry, so the grid starts
        /// sorted by patient name.
        /// </summary>
        public IEnumerable<ISortExpression> SortExpressions
        {
            get
            {
                yield return new SortExpression<CurrentInpatientAdmission, string>("Patient", i => i.Patient.ActualName);
                yield return new SortExpression<CurrentInpatientAdmission, string>("Ward", i => i.CurrentWardLocation.Name);
                yield return new SortExpression<CurrentInpatientAdmission, string>("Service", i => i.CurrentFacilityTreatingSpecialty.Name);
                yield return new SortExpression<CurrentInpatientAdmission, DateTime>("Admission Date Asc", i => i.AdmissionDateTime);
                // Same key as the entry above but descending, giving the user both directions as
                // separate choices.
                yield return new SortExpression<CurrentInpatientAdmission, DateTime>("Admission Date Desc", i => i.AdmissionDateTime, System.ComponentModel.ListSortDirection.Descending);


            }
        }

        public ISortExpression DefaultSortExpression
        {
            get
            {
                return SortExpressions.FirstOrDefault();
            }
        }
        #endregion

        #region Commands

        public ICommand WardsLoadedCommand { get; set; }
        public ICommand TransferWardCommand { get; set; }
        public ICommand TransferSpecialityCommand { get; set; }
        public ICommand TransferBedCommand { get; set; }
        public ICommand TransferProviderCommand { get; set; }
        public ICommand DischargePatientCommand { get; set; }
        public ICommand ViewAdmissionDetailCommand { get; set; }
        public ICommand ToggleSeriouslyIllCommand { get; set; }
        public ICommand ToggleDoNotResuscitateCommand { get; set; }
        public ICommand PrintASheetCommand { get; set; }

        /// <summary>
        /// Printing is always available; the other commands depend on permission names checked by
        /// the action catalog.
        /// </summary>
        private bool CanExecutePrintASheetCommand(object obj)
        {
            return true;
        }
        /// <summary>
        /// Not affected by which row is passed; only the user's permission to perform ADT actions
        /// decides.
        /// </summary>
        private bool CanExecuteTransferWardCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanPerformAdtActions");
        }

        private bool CanExecuteTransferBedCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanPerformAdtActions");
        }

        private bool CanExecuteTransferProviderCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanPerformAdtActions");
        }

        private bool CanExecuteTransferTreatingSpecialityCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanPerformAdtActions");
        }

        private bool CaneExecuteDischargeCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanPerformAdtActions");
        }

        /// <summary>
        /// Viewing detail needs clinical-data permission instead of the ADT action permission.
        /// </summary>
        private bool CanExecuteViewAdmissionDetailCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanViewClinicalData");
        }

        /// <summary>
        /// Both toggles share the permission for changing the seriously ill and do-not-resuscitate
        /// flags.
        /// </summary>
        private bool CanExecuteToggleSeriouslyIllCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanModifySiDnr");
        }

        private bool CanExecuteToggleDoNotResuscitateCommand(object obj)
        {
            return this.ActionCatalog.CanExecute("CanModifySiDnr");
        }

        private void ExecutePrintASheetCommand(object obj)
        {
            // The report is named by an assembly-qualified type string that the report viewer
            // receives inside the item.
            ReportItem _item = new ReportItem() { Name = "Print A-Sheet", ReportName = "Brinotec.Modules.Adt.Reports.ASheetVista, Brinotec.Modules.Adt.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" };
            var _admission = obj as CurrentInpatientAdmission;
            // Nothing opens unless the argument is an admission with a patient, because the viewer
            // needs both IDs.
            if (_admission != null && _admission.Patient != null)
            {
                this.PopupUseCaseService.OpenChildUseCase<ADTReportViewer>("ADTReportViewer", _item, _admission.ID, _admission.Patient.ID);
            }
        }

        /// <summary>
        /// Each transfer and discharge command passes the selected admission to its popup and does
        /// nothing for any other argument.
        /// </summary>
        private void ExecuteTransferWardCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;
            this.PopupUseCaseService.OpenChildUseCase<TransferWardView>("TransferWardView", admission);
        }

        private void ExecuteTransferSpecialityCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;
            this.PopupUseCaseService.OpenChildUseCase<TransferSpecialtyView>("TransferSpecialtyView", admission);
        }

        private void ExecuteTransferBedCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;
            this.PopupUseCaseService.OpenChildUseCase<TransferBedView>("TransferBedView", admission);
        }

        private void ExecuteTransferProviderCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;
            this.PopupUseCaseService.OpenChildUseCase<TransferProviderView>("TransferProviderView", admission);
        }

        private void ExecuteDischargePatientCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;
            this.PopupUseCaseService.OpenChildUseCase<DischargePatientView>("DischargePatientView", admission);
        }

        /// <summary>
        /// Opens the admission detail inside the patient's workspace rather than as a popup.
        /// </summary>
        private void ExecuteViewAdmissionDetailCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;
            var patientId = admission.Patient.ID;

            // ReturnUri tells the detail view which view to go back to; the ward ID comes from the
            // admission's current ward location.
            var queryString = new UriQuery()
            {
                { "InpatientAdmissionId", admission.ID.ToString() },
                { "WardId", admission.CurrentWardLocation.ID.ToString() },
                { "ReturnUri", "AdtListView" }
            };

            this.PatientWorkspaceService.OpenPatientUseCase(patientId, "PatientAdmissionDetailView", queryString);
        }

        /// <summary>
        /// Sends a toggle message for the patient rather than editing the admission locally, then
        /// reloads so the grid shows the server's new flag.
        /// </summary>
        private void ExecuteToggleSeriouslyIllCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;

            var patientId = admission.Patient.ID;
            var siC = new ToggleSeriouslyIll() { PatientId = patientId };

            // The response array matches the one-message request, so index 0 is this toggle's
            // reply; failed replies leave the grid untouched.
            MessageService.Execute(new IMessage[] { siC }).Subscribe((resp) =>
            {
                if (resp[0].ResponseType == ResponseType.SccuessResponse)
                {
                    // The refresh is posted to the UI dispatcher because the response callback may
                    // not run on it.
                    Deployment.Current.Dispatcher.BeginInvoke(() => DataSource.Refresh(AppContext.CurrentDivision.ID));
                }
            });
        }

        private void ExecuteToggleDoNotResuscitateCommand(object obj)
        {
            var admission = obj as CurrentInpatientAdmission;
            if (admission == null)
                return;

            var patientId = admission.Patient.ID;
            var dnR = new ToggleDoNotResuscitate() { PatientId = patientId };

            // Same flow as the seriously ill toggle, with a do-not-resuscitate message.
            MessageService.Execute(new IMessage[] { dnR }).Subscribe((resp) =>
            {
                if (resp[0].ResponseType == ResponseType.SccuessResponse)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => DataSource.Refresh(AppContext.CurrentDivision.ID));
                }
            });
        }
        #endregion

        /// <summary>
        /// Rebuilt on each ward load and set to null on a division change.
        /// </summary>
        FilterExpression<CurrentInpatientAdmission> wardFilter;

        /// <summary>
        /// With three wards in the state this builds four choices: All, which has no predicate,
        /// then one per ward.
        /// </summary>
        void GetWardsFromState()
        {
            wardFilter = new FilterExpression<CurrentInpatientAdmission>("Ward", null, FilterMode.Exclusive);
            wardFilter.Add(new FilterExpression<CurrentInpatientAdmission>("All", null, FilterMode.Exclusive));
            foreach (var ward in this.State.Wards)
            {
                // Copies the ID so each ward's predicate keeps its own value.
                var id = ward.ID;
                wardFilter.Add(new FilterExpression<CurrentInpatientAdmission>(ward.Name, (a => a.CurrentWardLocation.ID == id), FilterMode.Inclusive));
            }
            // Notifies the view so its filter list picks up the new children.
            this.RaisePropertyChanged(() => this.FilterExpressions);
        }

        /// <summary>
        /// Refreshes only when the list is the active mode and the source exists and isn't already
        /// loading, so events that arrive while a load runs are dropped rather than queued.
        /// </summary>
        public void OnInpatientStatusChangedEvent(InpatientStatusChanged e)
        {
            if (this.State.CurrentViewMode == AdtViewMode.List && this.DataSource != null && !DataSource.IsBusy)
            {
                this.DataSource.Refresh();
            }
        }

    }

}
