/*
 * Collects the data for admitting a patient to a ward bed and sends it as an AdmitPatient message;
 * MEF creates a new instance for each import. Initialize takes an optional ward, bed and bed list,
 * then loads admission types, sources, facility movement types and conditions together, and only
 * after that load completes starts dirty tracking and validates. Edits go through property setters
 * that each re-run Validate, and autocomplete commands fill the transfer facility list or clear
 * provider and specialty selections. A chosen patient must pass registration, active-record and
 * health-record-number checks before Patient is set. The default command validates, maps the view
 * model onto the message and, on success, may open the A-sheet report, then publishes an
 * InpatientStatusChanged event and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using FluentValidation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Validators;
using AutoMapper;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Views;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AdmitPatientViewModel : AdtEditViewModelBase
    {
        /// <summary>
        /// Reference lists filled by the combined load in Initialize; every emission replaces all
        /// four lists at once.
        /// </summary>
        private List<ReferenceData> patientAdmissionTypes;
        private List<ReferenceData> admissionSources;
        private List<ReferenceData> conditions;
        private List<FacilityMovementType> facilityMovementTypes;
        private ObservableCollection<FacilityTreatingSpecialty> facilityTreatingSpecialties;
        /// <summary>
        /// Assigning RoomBeds through its property reruns the available-bed query for the current
        /// ward.
        /// </summary>
        private List<RoomBed> roomBeds;
        /// <summary>
        /// Bed list the view binds to; it is cleared and refilled in place, so the collection
        /// instance stays the same.
        /// </summary>
        private ObservableCollection<RoomBed> filteredRoomBeds;
        private ObservableCollection<TransferFacility> transferFacilities;
        private TransferFacility selectedTransferFacility;
        private bool showTransferTextBox;
        private FacilityMovementType selectedFacilityMovementType;
        private FacilityTreatingSpecialty selectedFacilityTreatingSpecialty;
        private Person attendingPhysician;
        private Person admittingProvider;
        private ObservableCollection<Person> attendingPhysicianSearchResults;
        private ObservableCollection<Person> admittingProviderSearchResults;
        private string _MessageId;
        private DateTime _AdmissionDateTime;
        private long _FacilityMovementTypeId;
        private string _FacilityTreatingSpecialtyId;
        private long _WardLocationId;
        private long _RoomBedId;
        private string _ShortDiagnosis;
        private bool _ScheduledAdmission;
        private bool _ExcludeFromDirectory;
        private string _AdmissionTypeUb04Id;
        private string _AdmissionSourceUb04Id;
        private string _ReferringProvider;
        private string _AttendingPhysicianId;
        private string _AdmittingProviderId;
        private string _ConditionId;
        private string _Diagnosis;
        private string _TransferFacilityId;
        /// <summary>
        /// Starts true, so a successful admission opens the A-sheet report unless the user turns it
        /// off.
        /// </summary>
        private bool printASheet = true;

        public AdmitPatientViewModel()
        {
            // Collections start empty rather than null so bindings and AddRange calls have a
            // target before any data arrives.
            Validator = new AdmitPatientViewModelValidator();
            AttendingPhysicianSearchResults = new ObservableCollection<Person>();
            AdmittingProviderSearchResults = new ObservableCollection<Person>();
            FilteredRoomBeds = new ObservableCollection<RoomBed>();
            TransferFacilities = new ObservableCollection<TransferFacility>();
            FacilityTreatingSpecialties = new ObservableCollection<FacilityTreatingSpecialty>();
            TransferFacilitySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteTransferFacilitySearchCommand);
            AttendingPhysicianSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteAttendingPhysicianSearchCommand);
            AdmittingProviderSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteAdmittingProviderSearchCommand);
            FacilityTreatingSpecialtiesSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteFacilityTreatingSpecialtiesSearchCommand);
            WardSelectionChangedCommand = new DelegateCommand(ExecuteWardSelectionChanged);
            FtsSelectedItemCommand = new DelegateCommand<FacilityTreatingSpecialty>(OnFtsSelectedItemCommand);
            FacilitySelectedItemCommand = new DelegateCommand<TransferFacility>(OnFacilitySelectedItemCommand);
            AdmittingProviderSelectedItemCommand = new DelegateCommand<Person>(OnAdmittingProviderSelectedItemCommand);
            AttendingProviderSelectedItemCommand = new DelegateCommand<Person>(OnAttendingProviderSelectedItemCommand);
            PatientSelectionChanged = new DelegateCommand<PatientSearch>(OnPatientSelectionChanged);
        }

        public List<ReferenceData> PatientAdmissionTypes
        {
            get { return patientAdmissionTypes; }
            set
            {
                patientAdmissionTypes = value;
                RaisePropertyChanged(() => PatientAdmissionTypes);
            }
        }

        public List<ReferenceData> AdmissionSources
        {
            get { return admissionSources; }
            set
            {
                admissionSources = value;
                RaisePropertyChanged(() => AdmissionSources);
            }
        }

        public List<ReferenceData> Conditions
        {
            get { return conditions; }
            set
            {
                conditions = value;
                RaisePropertyChanged(() => Conditions);
            }
        }

        public List<FacilityMovementType> FacilityMovementTypes
        {
            get { return facilityMovementTypes; }
            set
            {
                facilityMovementTypes = value;
                RaisePropertyChanged(() => FacilityMovementTypes);
            }
        }

        public ObservableCollection<FacilityTreatingSpecialty> FacilityTreatingSpecialties
        {
            get { return facilityTreatingSpecialties; }
            set
            {
                facilityTreatingSpecialties = value;
                RaisePropertyChanged(() => FacilityTreatingSpecialties);
            }
        }

        public List<RoomBed> RoomBeds
        {
            get { return roomBeds; }
            set
            {
                roomBeds = value;
                RaisePropertyChanged(() => RoomBeds);
                // The bed list is reloaded from the AvailableBeds query for the current
                // WardLocationId; nothing is fetched while that id is 0.
                ExecuteWardSelectionChanged();
            }
        }

        public ObservableCollection<RoomBed> FilteredRoomBeds
        {
            get { return filteredRoomBeds; }
            set
            {
                filteredRoomBeds = value;
                RaisePropertyChanged(() => FilteredRoomBeds);
            }
        }

        public ObservableCollection<TransferFacility> TransferFacilities
        {
            get { return transferFacilities; }
            set
            {
                transferFacilities = value;
                RaisePropertyChanged(() => TransferFacilities);
            }
        }

        public TransferFacility SelectedTransferFacility
        {
            get { return selectedTransferFacility; }
            set
            {
                selectedTransferFacility = value;
                RaisePropertyChanged(() => SelectedTransferFacility);
            }
        }

        public bool ShowTransferTextBox
        {
            get { return showTransferTextBox; }
            set
            {
                showTransferTextBox = value;
                RaisePropertyChanged(() => ShowTransferTextBox);
            }
        }

        public FacilityMovementType SelectedFacilityMovementType
        {
            get { return selectedFacilityMovementType; }
            set
            {
                selectedFacilityMovementType = value;
                RaisePropertyChanged(() => SelectedFacilityMovementType);
                // Only a movement type whose MovementType.ID equals MasMovementType.TransferIn
                // shows the transfer facility box. Any other type, a null value, or a value with
                // no MovementType hides it.
                if (value != null && value.MovementType != null && value.MovementType.ID == MasMovementType.TransferIn)
                    ShowTransferTextBox = true;
                else
                {
                    // Clearing the facility when the box is hidden keeps a facility picked for a
                    // transfer-in type from staying set after the type changes.
                    SelectedTransferFacility = null;
                    ShowTransferTextBox = false;
                }
            }
        }

        public FacilityTreatingSpecialty SelectedFacilityTreatingSpecialty
        {
            get { return selectedFacilityTreatingSpecialty; }
            set
            {
                selectedFacilityTreatingSpecialty = value;
                RaisePropertyChanged(() => SelectedFacilityTreatingSpecialty);
                // Validation re-runs on each specialty change, so errors tied to this selection
                // update as soon as it changes.
                Validate();

            }
        }

        public bool PrintASheet
        {
            get { return printASheet; }
            set
            {
                printASheet = value;
                RaisePropertyChanged(() => PrintASheet);
                Validate();
            }
        }

        public ICommand PatientSelectionChanged { get; set; }

        public override void Initialize(params object[] args)
        {
            // IsBusy stays true until the completion handler of the combined reference-data load
            // below.
            IsBusy = true;

            Title = "Admit a Patient";

            // When args are given, args[0] is the ward id, args[1] the bed id, and args[2] a bed
            // list. Setting WardLocationId here does not run the bed query, so the beds shown come
            // from args[2].
            if (args.Count() > 0)
            {
                WardLocationId = (long) args[0];
                RoomBedId = (long) args[1];
                FilteredRoomBeds.AddRange(args[2] as List<RoomBed>);
            }

            var facilityMovementTypesQuery = DataQueryService.GetDataItems<FacilityMovementType>("FacilityMovementType", "1").Buffered(500);

            // CombineLatest emits only after each of the four sources has produced a value, then
            // again whenever any one emits. The result is a list indexed in the order of this
            // array, which the assignments below depend on.
            Observable.CombineLatest(new IObservable<object>[] { Ref.PatientMovementAdmissionType, Ref.AdmissionSource, facilityMovementTypesQuery, Ref.Condition })
                .Subscribe(
                (xList) =>
                {
                    PatientAdmissionTypes = xList[0] as List<ReferenceData>;
                    AdmissionSources = xList[1] as List<ReferenceData>;
                    FacilityMovementTypes = xList[2] as List<FacilityMovementType>;
                    Conditions = xList[3] as List<ReferenceData>;
                },
                () =>
                {
                    // Dirty tracking starts only after the reference lists have been assigned, and
                    // the first Validate also runs here, once the lists are present.
                    IsBusy = false;
                    BeginDirtyTracking();
                    Validate();
                }
            );
        }

        private void ExecutePrintASheetCommand(long AId, string patientId)
        {
            // ReportName is an assembly-qualified type name of the form "Namespace.Type, Assembly,
            // Version, Culture, PublicKeyToken", which identifies the report class to load.
            var item = new ReportItem()
            {
                Name = "Print A-Sheet",
                ReportName = "Brinotec.Modules.Adt.Reports.ASheetVista, Brinotec.Modules.Adt.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
            };

            // Either an admission id of 0 or an empty patient id ends the call without opening the
            // report viewer.
            if (AId == 0 || string.IsNullOrEmpty(patientId))
            {
                return;
            }

            // Opens the report viewer as a child use case and passes the report item, admission id
            // and patient id.
            PopupUseCaseService.OpenChildUseCase<ADTReportViewer>("ADTReportViewer", item, AId, patientId);
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // A failed validation stops the command here, so no message is sent and IsBusy is left
            // unchanged.
            if (!Validate()) return;
            IsBusy = true;
            var admitPatientMessage = new AdmitPatient();
            // AutoMapper copies the view model onto the message by matching property names, which
            // is how the public properties below reach the server.
            Mapper.Map(this, admitPatientMessage);
            MessageService.Execute(admitPatientMessage).Subscribe(
                (resp) =>
                {
                    // Only the first response is read. Its EntityId must be a numeric string,
                    // because it is parsed as the new admission id.
                    if (resp[0].ResponseType == ResponseType.Success)
                    {
                        var id = long.Parse(resp[0].EntityId);
                        var inpatientStatusChanged = new InpatientStatusChanged
                        {
                            PatientId = Patient.ID,
                            WardLocationId = WardLocationId,
                            RoomBedId = RoomBedId,
                            AdmissionId = long.Parse(resp[0].EntityId),
                            IsInpatient = true
                        };

                        // The report opens before the event is published, so the viewer request
                        // goes out ahead of any handlers reacting to the new inpatient status.
                        if (PrintASheet)
                        {
                            ExecutePrintASheetCommand(id, Patient.ID);
                        }
                        EventAggregator.Publish(inpatientStatusChanged);
                    }
                    else
                    {
                        string errorMessage = resp[0].ResponseCode;
                        // On failure the response code is shown as the error text, under the
                        // caption returned by ToString.
                        WorkspaceService.ShowError(ToString(), errorMessage);
                    }
                    // The popup closes on the UI dispatcher after success and after failure alike,
                    // because the response callback may run off the UI thread.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        PopupUseCaseService.CloseChildUseCase(this);
                    });
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () =>
                {
                    // IsBusy clears only when the message stream completes, not when the response
                    // arrives.
                    IsBusy = false;
                }
            );
        }

        private void OnPatientSelectionChanged(PatientSearch item)
        {
            // A null ID and an empty ID are handled differently: null ignores the selection, while
            // an empty string means no registered patient matched, so quick registration opens
            // with the typed name.
            if (item == null || item.ID == null)
                return;
            if (string.IsNullOrEmpty(item.ID))
            {
                PatientWorkspaceService.OpenQuickRegister(this, item.ActualName);
                Patient = null;
            }
            else
                OnPatientSelected(item.ConvertToPatientBanner());
        }

        /// <summary>
        /// Runs three checks in order, and only the first failure is reported. Each rejection shows
        /// a confirmation and clears Patient in its callback, so Patient is assigned only when all
        /// checks pass.
        /// </summary>
        protected void OnPatientSelected(PatientBanner patientBanner)
        {
            int temp;
            // Registration is checked against the current division id, formatted with the
            // invariant culture.
            if (!patientBanner.IsRegistered(AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture)))
            {
                var confirmation = new Confirmation
                {
                    Content = "The selected patient is not registered at the division you are currently logged into.",
                    Title = "Patient does not have HRN"
                };
                ConfirmationRequest.Raise(confirmation, c =>
                {
                    Patient = null;
                });
            }
            else if (!patientBanner.RecordIsActive(AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture), 100))
            {
                var confirmation = new Confirmation
                {
                    Content = "A patient with an inactive record cannot be admitted",
                    Title = "Patient record is Inactive"
                };
                ConfirmationRequest.Raise(confirmation, c =>
                {
                    Patient = null;
                });
            }
            else if (!int.TryParse(patientBanner.HealthRecordNumber[0].ToString(CultureInfo.InvariantCulture), out temp))
            {
                var confirmation = new Confirmation
                {
                    Content = AdtErrorStrings.PatientHasTempHrnBody,
                    Title = AdtErrorStrings.PatientHasTempHrnTitle
                };
                ConfirmationRequest.Raise(confirmation, c =>
                {
                    Patient = null;
                });
            }
            else
            {
                Patient = patientBanner;
            }
        }

        /// <summary>
        /// Also used as the caption for the error shown when admission fails.
        /// </summary>
        public override string ToString()
        {
            return "Admit Patient";
        }

        public ICommand WardSelectionChangedCommand { get; set; }

        /// <summary>
        /// Runs both from the ward selection command and from the RoomBeds setter.
        /// </summary>
        private void ExecuteWardSelectionChanged()
        {

            // A ward id of 0 means no ward is chosen. The method returns before clearing, so the
            // current bed list is kept.
            if (WardLocationId == 0)
                return;

            IsBusy = true;
            // Clearing first means the result shows only beds for the ward selected now; batches
            // from the query are appended as they arrive.
            FilteredRoomBeds.Clear();
            DataQueryService.GetDataItems<RoomBed>("AvailableBeds", WardLocationId.ToString()).Buffered(500).Subscribe(
                (x) =>
                {
                    FilteredRoomBeds.AddRange(x);
                }, () => IsBusy = false
                );
        }

        public Person AttendingPhysician
        {
            get { return attendingPhysician; }
            set
            {
                // A non-null person with a null Id is ignored and the current selection is kept.
                // Passing null clears the selection, which is how the selected-item handler resets
                // it.
                if (value != null && value.Id == null) return;
                attendingPhysician = value;
                RaisePropertyChanged(() => AttendingPhysician);
                Validate();
            }
        }

        public Person AdmittingProvider
        {
            get { return admittingProvider; }
            set
            {
                // Same rule as AttendingPhysician: a person without an Id is rejected, and null
                // clears the selection.
                if (value != null && value.Id == null) return;
                admittingProvider = value;
                RaisePropertyChanged(() => AdmittingProvider);
                Validate();
            }
        }

        public ObservableCollection<Person> AttendingPhysicianSearchResults
        {
            get { return attendingPhysicianSearchResults; }
            set
            {
                attendingPhysicianSearchResults = value;
                RaisePropertyChanged(() => AttendingPhysicianSearchResults);
            }
        }

        public ObservableCollection<Person> AdmittingProviderSearchResults
        {
            get { return admittingProviderSearchResults; }
            set
            {
                admittingProviderSearchResults = value;
                RaisePropertyChanged(() => AdmittingProviderSearchResults);
            }
        }

        public ICommand AttendingPhysicianSearchCommand { get; set; }
        public ICommand AdmittingProviderSearchCommand { get; set; }
        public ICommand TransferFacilitySearchCommand { get; set; }

        private void ExecuteTransferFacilitySearchCommand(AutoCompleteSearchCommandArgs commandArgs)
        {
            // The page number drives both the list reset and the skip count. Page 0 or below
            // starts a new list, and page -1 skips nothing.
            var page = commandArgs.PageNumber;
            var search = commandArgs.SearchText;

            if (page <= 0)
            {
                // On a reset the list gets one blank TransferFacility placeholder, which the
                // completion handler removes; for pages above 0, results are appended to the
                // existing list.
                TransferFacilities.Clear();
                TransferFacilities.Add(new TransferFacility());
            }

            var ptq = DataQueryService.GetDataItems<TransferFacility>("TransferFacility", "Search", search);

            // Inactivated facilities are dropped before paging. Skip(page*10) runs before
            // Take(10), so each page yields the next 10 active results.
            var q = ptq.Where(x => x.InactivationDate == null);
            // Example: page 2 skips 20 active facilities and takes the next 10, which are results
            // 21 to 30. Page 0 and page -1 both return the first 10.
            if (page != -1)
                q = q.Skip(page*10);

            q.Take(10).Subscribe(
                (p) => TransferFacilities.Add(p),
                () =>
                {
                    // Index 0 is removed only when the list was reset on this call, when it holds
                    // the placeholder.
                    if (page <= 0 && TransferFacilities.Count() > 0)
                        TransferFacilities.RemoveAt(0);
                });
        }

        public ICommand FacilityTreatingSpecialtiesSearchCommand { get; set; }
        public ICommand FtsSelectedItemCommand { get; set; }

        /// <summary>
        /// Only clears the selection, when the picked item is null or has no ID; a valid item
        /// leaves SelectedFacilityTreatingSpecialty as it is.
        /// </summary>
        private void OnFtsSelectedItemCommand(FacilityTreatingSpecialty item)
        {
            if (item == null || item.ID == null) { SelectedFacilityTreatingSpecialty = null; }
        }

        public ICommand FacilitySelectedItemCommand { get; set; }

        /// <summary>
        /// Unlike the other handlers, this one clears only on null and does not check the
        /// facility's ID.
        /// </summary>
        private void OnFacilitySelectedItemCommand(TransferFacility item)
        {
            if (item == null) { SelectedTransferFacility = null; }
        }

        public ICommand AdmittingProviderSelectedItemCommand { get; set; }

        /// <summary>
        /// Passing null rather than the id-less item matters, because the AdmittingProvider setter
        /// ignores id-less persons but accepts null.
        /// </summary>
        private void OnAdmittingProviderSelectedItemCommand(Person item)
        {
            if (item == null || item.Id == null) { AdmittingProvider = null; }
        }

        private ICommand AttendingProviderSelectedItemCommand { get; set; }

        /// <summary>
        /// Mirrors the admitting-provider handler: an unmatched entry is turned into null so the
        /// AttendingPhysician setter clears the selection.
        /// </summary>
        public void OnAttendingProviderSelectedItemCommand(Person item)
        {
            if (item == null || item.Id == null) { AttendingPhysician = null; }
        }

        #region Properties

        /// <summary>
        /// Each property in this region stores its value, raises change notification and re-runs
        /// Validate, so the validation state follows every edit and every assignment made by
        /// mapping or Initialize.
        /// </summary>
        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }

        public DateTime AdmissionDateTime
        {
            get { return _AdmissionDateTime; }
            set
            {
                _AdmissionDateTime = value;
                RaisePropertyChanged(() => AdmissionDateTime);
                Validate();
            }
        }

        public long FacilityMovementTypeId
        {
            get { return _FacilityMovementTypeId; }
            set
            {
                _FacilityMovementTypeId = value;
                RaisePropertyChanged(() => FacilityMovementTypeId);
                Validate();
            }
        }

        public string FacilityTreatingSpecialtyId
        {
            get { return _FacilityTreatingSpecialtyId; }
            set
            {
                _FacilityTreatingSpecialtyId = value;
                RaisePropertyChanged(() => FacilityTreatingSpecialtyId);
                Validate();
            }
        }

        /// <summary>
        /// Changing the ward here does not reload beds; the bed list is refreshed only by the ward
        /// selection command or by assigning RoomBeds.
        /// </summary>
        public long WardLocationId
        {
            get { return _WardLocationId; }
            set
            {
                _WardLocationId = value;
                RaisePropertyChanged(() => WardLocationId);
                Validate();
            }
        }

        /// <summary>
        /// Copied into the InpatientStatusChanged event after a successful admission, together with
        /// WardLocationId.
        /// </summary>
        public long RoomBedId
        {
            get { return _RoomBedId; }
            set
            {
                _RoomBedId = value;
                RaisePropertyChanged(() => RoomBedId);
                Validate();
            }
        }

        public string ShortDiagnosis
        {
            get { return _ShortDiagnosis; }
            set
            {
                _ShortDiagnosis = value;
                RaisePropertyChanged(() => ShortDiagnosis);
                Validate();
            }
        }

        public bool ScheduledAdmission
        {
            get { return _ScheduledAdmission; }
            set
            {
                _ScheduledAdmission = value;
                RaisePropertyChanged(() => ScheduledAdmission);
                Validate();
            }
        }

        public bool ExcludeFromDirectory
        {
            get { return _ExcludeFromDirectory; }
            set
            {
                _ExcludeFromDirectory = value;
                RaisePropertyChanged(() => ExcludeFromDirectory);
                Validate();
            }
        }

        public string AdmissionTypeUb04Id
        {
            get { return _AdmissionTypeUb04Id; }
            set
            {
                _AdmissionTypeUb04Id = value;
                RaisePropertyChanged(() => AdmissionTypeUb04Id);
                Validate();
            }
        }

        public string AdmissionSourceUb04Id
        {
            get { return _AdmissionSourceUb04Id; }
            set
            {
                _AdmissionSourceUb04Id = value;
                RaisePropertyChanged(() => AdmissionSourceUb04Id);
                Validate();
            }
        }

        public string ReferringProvider
        {
            get { return _ReferringProvider; }
            set
            {
                _ReferringProvider = value;
                RaisePropertyChanged(() => ReferringProvider);
                Validate();
            }
        }

        public string AttendingPhysicianId
        {
            get { return _AttendingPhysicianId; }
            set
            {
                _AttendingPhysicianId = value;
                RaisePropertyChanged(() => AttendingPhysicianId);
                Validate();
            }
        }

        public string AdmittingProviderId
        {
            get { return _AdmittingProviderId; }
            set
            {
                _AdmittingProviderId = value;
                RaisePropertyChanged(() => AdmittingProviderId);
                Validate();
            }
        }

        public string ConditionId
        {
            get { return _ConditionId; }
            set
            {
                _ConditionId = value;
                RaisePropertyChanged(() => ConditionId);
                Validate();
            }
        }

        public string Diagnosis
        {
            get { return _Diagnosis; }
            set
            {
                _Diagnosis = value;
                RaisePropertyChanged(() => Diagnosis);
                Validate();
            }
        }

        /// <summary>
        /// Validate runs on every change of the transfer facility id as well, although
        /// SelectedTransferFacility is tracked through its own property.
        /// </summary>
        public string TransferFacilityId
        {
            get { return _TransferFacilityId; }
            set
            {
                _TransferFacilityId = value;
                RaisePropertyChanged(() => TransferFacilityId);
                Validate();
            }
        }

        #endregion


    }
}
