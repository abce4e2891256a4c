/*
 * Shows one inpatient stay for editing and saves it as a single request. Initialize starts the
 * stay, picker-list and ward queries together and combines them. Once all have arrived it fills
 * the lists, then calls Load to copy the stay into bindable fields, rebuild the transfer list and
 * choose the ward's beds. Dirty tracking starts only when every query has completed. On save,
 * ExecuteDefaultCommand sends what BuildMessages produces: always the admission change, plus the
 * discharge change when a discharged stay's discharge was edited. On success it announces the new
 * inpatient status and resets the patient workspace.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows.Input;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.Adt.Constants;
    using Brinotec.Modules.Adt.Events;
    using Brinotec.Modules.Adt.Messages;
    using Brinotec.Modules.Adt.Resources;
    using Brinotec.Modules.Adt.Shared.Models;

    /// <summary>
    /// One stay of the patient (GET InpatientAdmission/{InpatientAdmissionId}): the admission,
    /// editable and sent as ChangePatientAdmission; the transfers of the stay; and, once the patient
    /// is discharged, the discharge, sent as ChangeDischargeMovement.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientAdmissionDetailViewModel : PatientWorkspaceEditViewModel
    {
        private InpatientAdmission admission;
        private DateTime admissionDateTime;
        private long facilityMovementTypeId;
        private string admissionTypeUb04Id;
        private string admissionSourceUb04Id;
        private Ward selectedAddWard;
        private long roomBedId;
        private string shortDiagnosis;
        private string diagnosis;
        private string referringProvider;
        private bool scheduledAdmission;
        private bool excludeFromDirectory;
        private bool icuScuWard;
        private FacilityTreatingSpecialty selectedFacilityTreatingSpecialty;
        private Person selectedAdmittingProvider;
        private Person selectedAttendingProvider;
        private DateTime dischargeDatetime;
        private FacilityMovementType selectedDischargeMovementType;
        private TransferFacility selectedTransferFacility;
        private bool showTransferTextBox;
        private List<ReferenceData> patientAdmissionTypes;
        private List<ReferenceData> admissionSources;
        private List<FacilityMovementType> facilityMovementTypes;
        private List<FacilityMovementType> dischargeMovementTypes;
        private List<Ward> wards;
        /// <summary>
        /// Set by the discharge setters (date, movement type, transfer facility) and cleared again
        /// at the end of Load. It is what decides whether BuildMessages adds
        /// ChangeDischargeMovement, so loading a discharged stay alone never resends its discharge.
        /// </summary>
        private bool dischargeChanged;

        public PatientAdmissionDetailViewModel()
        {
            // Most setters below call Validate() after raising their change, so this validator is
            // re-run on every edit of a validated field.
            Validator = new PatientAdmissionDetailViewModelValidator();
            RoomBeds = new ObservableCollection<RoomBed>();
            Transfers = new ObservableCollection<InpatientMovement>();
            FacilityTreatingSpecialties = new ObservableCollection<FacilityTreatingSpecialty>();
            AdmittingProviderSearchResults = new ObservableCollection<Person>();
            AttendingProviderSearchResults = new ObservableCollection<Person>();
            TransferFacilities = new ObservableCollection<TransferFacility>();
            // Each search command runs the named query with the text typed in its auto-complete
            // box and hands the results to SearchResults.Fill, together with that box's own
            // collection. The two provider boxes share one query but keep separate result lists,
            // so typing in one leaves the other's suggestions alone.
            FacilityTreatingSpecialtiesSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(a => SearchResults.Fill(DataQueryService.GetDataItems<FacilityTreatingSpecialty>("FacilityTreatingSpecialty", "SearchADT", SearchResults.Text(a)), a, FacilityTreatingSpecialties));
            AdmittingProviderSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(a => SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(a)), a, AdmittingProviderSearchResults));
            AttendingProviderSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(a => SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(a)), a, AttendingProviderSearchResults));
            TransferFacilitySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(a => SearchResults.Fill(DataQueryService.GetDataItems<TransferFacility>("TransferFacility", "Search", SearchResults.Text(a)), a, TransferFacilities));
            // Choosing another ward rebuilds RoomBeds for it. RoomBedId is not touched here.
            WardSelectionChangedCommand = new DelegateCommand(LoadBeds);
        }

        #region Admission

        public InpatientAdmission Admission
        {
            get { return admission; }
            set { admission = value; RaisePropertyChanged(() => Admission); }
        }

        public DateTime AdmissionDateTime
        {
            get { return admissionDateTime; }
            set { admissionDateTime = value; RaisePropertyChanged(() => AdmissionDateTime); Validate(); }
        }

        public long FacilityMovementTypeId
        {
            get { return facilityMovementTypeId; }
            set { facilityMovementTypeId = value; RaisePropertyChanged(() => FacilityMovementTypeId); Validate(); }
        }

        public string AdmissionTypeUb04Id
        {
            get { return admissionTypeUb04Id; }
            set { admissionTypeUb04Id = value; RaisePropertyChanged(() => AdmissionTypeUb04Id); Validate(); }
        }

        public string AdmissionSourceUb04Id
        {
            get { return admissionSourceUb04Id; }
            set { admissionSourceUb04Id = value; RaisePropertyChanged(() => AdmissionSourceUb04Id); Validate(); }
        }

        public Ward SelectedAddWard
        {
            get { return selectedAddWard; }
            set { selectedAddWard = value; RaisePropertyChanged(() => SelectedAddWard); Validate(); }
        }

        public long RoomBedId
        {
            get { return roomBedId; }
            set { roomBedId = value; RaisePropertyChanged(() => RoomBedId); }
        }

        public string ShortDiagnosis
        {
            get { return shortDiagnosis; }
            set { shortDiagnosis = value; RaisePropertyChanged(() => ShortDiagnosis); Validate(); }
        }

        public string Diagnosis
        {
            get { return diagnosis; }
            set { diagnosis = value; RaisePropertyChanged(() => Diagnosis); }
        }

        public string ReferringProvider
        {
            get { return referringProvider; }
            set { referringProvider = value; RaisePropertyChanged(() => ReferringProvider); Validate(); }
        }

        public bool ScheduledAdmission
        {
            get { return scheduledAdmission; }
            set { scheduledAdmission = value; RaisePropertyChanged(() => ScheduledAdmission); }
        }

        public bool ExcludeFromDirectory
        {
            get { return excludeFromDirectory; }
            set { excludeFromDirectory = value; RaisePropertyChanged(() => ExcludeFromDirectory); }
        }

        /// <summary>
        /// Whether the stay's ward is an ICU/SCU ward (its ward definition, GET WardBeds/{ward}).
        /// </summary>
        public bool IcuScuWard
        {
            get { return icuScuWard; }
            set { icuScuWard = value; RaisePropertyChanged(() => IcuScuWard); }
        }

        public FacilityTreatingSpecialty SelectedFacilityTreatingSpecialty
        {
            get { return selectedFacilityTreatingSpecialty; }
            set { selectedFacilityTreatingSpecialty = value; RaisePropertyChanged(() => SelectedFacilityTreatingSpecialty); Validate(); }
        }

        public Person SelectedAdmittingProvider
        {
            get { return selectedAdmittingProvider; }
            set { selectedAdmittingProvider = value; RaisePropertyChanged(() => SelectedAdmittingProvider); Validate(); }
        }

        public Person SelectedAttendingProvider
        {
            get { return selectedAttendingProvider; }
            set { selectedAttendingProvider = value; RaisePropertyChanged(() => SelectedAttendingProvider); Validate(); }
        }

        public List<ReferenceData> PatientAdmissionTypes
        {
            get { return patientAdmissionTypes; }
            set { patientAdmissionTypes = value; RaisePropertyChanged(() => PatientAdmissionTypes); }
        }

        public List<ReferenceData> AdmissionSources
        {
            get { return admissionSources; }
            set { admissionSources = value; RaisePropertyChanged(() => AdmissionSources); }
        }

        public List<FacilityMovementType> FacilityMovementTypes
        {
            get { return facilityMovementTypes; }
            set { facilityMovementTypes = value; RaisePropertyChanged(() => FacilityMovementTypes); }
        }

        public List<Ward> Wards
        {
            get { return wards; }
            set { wards = value; RaisePropertyChanged(() => Wards); }
        }

        public ObservableCollection<RoomBed> RoomBeds { get; private set; }

        public ObservableCollection<FacilityTreatingSpecialty> FacilityTreatingSpecialties { get; private set; }

        public ObservableCollection<Person> AdmittingProviderSearchResults { get; private set; }

        public ObservableCollection<Person> AttendingProviderSearchResults { get; private set; }

        public ICommand FacilityTreatingSpecialtiesSearchCommand { get; private set; }

        public ICommand AdmittingProviderSearchCommand { get; private set; }

        public ICommand AttendingProviderSearchCommand { get; private set; }

        public ICommand WardSelectionChangedCommand { get; private set; }

        #endregion

        #region Transfers

        /// <summary>
        /// The ward, bed, provider and specialty transfers of the stay, in time order.
        /// </summary>
        public ObservableCollection<InpatientMovement> Transfers { get; private set; }

        /// <summary>
        /// The time of the stay's last provider/specialty change (none: default), which the
        /// discharge may not precede.
        /// </summary>
        public DateTime LastProviderSpecialtyChangeDateTime { get; set; }

        #endregion

        #region Discharge

        public bool IsDischarged
        {
            // Derived from the loaded admission alone, so its setter-less change is raised by hand
            // at the end of Load.
            get { return Admission != null && Admission.DischargeCheckOutMovement.HasValue; }
        }

        public DateTime DischargeDatetime
        {
            get { return dischargeDatetime; }
            // Any assignment counts as a discharge edit, including the one Load makes; Load resets
            // the flag afterwards.
            set { dischargeDatetime = value; dischargeChanged = true; RaisePropertyChanged(() => DischargeDatetime); Validate(); }
        }

        public List<FacilityMovementType> DischargeMovementTypes
        {
            get { return dischargeMovementTypes; }
            set { dischargeMovementTypes = value; RaisePropertyChanged(() => DischargeMovementTypes); }
        }

        /// <summary>
        /// A transfer out asks for the facility the patient goes to.
        /// </summary>
        public FacilityMovementType SelectedDischargeMovementType
        {
            get { return selectedDischargeMovementType; }
            set
            {
                selectedDischargeMovementType = value;
                dischargeChanged = true;
                RaisePropertyChanged(() => SelectedDischargeMovementType);
                // The transfer box shows only when the chosen type's movement type ID equals
                // MovementTypeFilter.TransferOut. A null type, or a type with no movement type,
                // hides it.
                ShowTransferTextBox = value != null && value.MovementType != null && value.MovementType.ID == (long)MovementTypeFilter.TransferOut;
                if (!ShowTransferTextBox)
                {
                    // Leaving transfer out drops the facility. This assignment also marks the
                    // discharge changed and re-validates through SelectedTransferFacility's
                    // setter.
                    SelectedTransferFacility = null;
                }
            }
        }

        public TransferFacility SelectedTransferFacility
        {
            get { return selectedTransferFacility; }
            set { selectedTransferFacility = value; dischargeChanged = true; RaisePropertyChanged(() => SelectedTransferFacility); Validate(); }
        }

        public bool ShowTransferTextBox
        {
            get { return showTransferTextBox; }
            set { showTransferTextBox = value; RaisePropertyChanged(() => ShowTransferTextBox); Validate(); }
        }

        public ObservableCollection<TransferFacility> TransferFacilities { get; private set; }

        public ICommand TransferFacilitySearchCommand { get; private set; }

        #endregion

        public override string ToString()
        {
            return "Admission Detail";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // The ward parameter is read as a string and used further down only if it parses to a
            // positive number.
            var admissionId = navigationContext.Parameters[AdtParameterNames.InpatientAdmissionId];
            var wardId = navigationContext.Parameters[AdtParameterNames.WardId];
            // Stays true until the combined load below completes.
            IsBusy = true;

            // The stay, the admission and discharge movement-type lists, and all wards are
            // requested here and merged below with two reference lists from Ref.
            var stay = DataQueryService.GetDataItem<InpatientAdmission>("InpatientAdmission", admissionId, true, 5);
            var admissionTypes = DataQueryService.GetDataItems<FacilityMovementType>("FacilityMovementType", "1").Buffered(500);
            var dischargeTypes = DataQueryService.GetDataItems<FacilityMovementType>("FacilityMovementType", "3").Buffered(500);
            var wardList = DataQueryService.GetDataItems<Ward>("Wards", "Search", "~all").Buffered(500);

            // CombineLatest waits until every source has produced a value. In the callback, x
            // holds the latest values in the order of this array, so x[0] is the stay and x[5] the
            // wards.
            Observable.CombineLatest(new IObservable<object>[] { stay, Ref.PatientMovementAdmissionType, Ref.AdmissionSource, admissionTypes, dischargeTypes, wardList })
                .Subscribe(x =>
                {
                    PatientAdmissionTypes = x[1] as List<ReferenceData>;
                    AdmissionSources = x[2] as List<ReferenceData>;
                    FacilityMovementTypes = x[3] as List<FacilityMovementType>;
                    DischargeMovementTypes = x[4] as List<FacilityMovementType>;
                    Wards = ((List<Ward>)x[5]).OrderBy(w => w.Name).ToList();
                    // The lists are assigned before Load because Load picks the stay's ward from
                    // Wards and the discharge type from DischargeMovementTypes; with them unset
                    // both selections would stay null.
                    Load(x[0] as InpatientAdmission);
                }, () =>
                {
                    IsBusy = false;
                    // This runs only after every source has completed, so the property sets made
                    // by Load happen before dirty tracking starts.
                    BeginDirtyTracking();
                });

            long ward;
            // If the ward ID is missing, "0" or not a number, no query runs and IcuScuWard keeps
            // its default of false.
            if (long.TryParse(wardId, out ward) && ward > 0)
            {
                DataQueryService.GetDataItem<WardLocationConfiguration>("WardBeds", wardId).Subscribe(w =>
                {
                    // Arrives separately from the combined load. A missing configuration or ward
                    // definition counts as not ICU/SCU.
                    IcuScuWard = w != null && w.WardDefinition != null && w.WardDefinition.IcuScuWard;
                });
            }
        }

        /// <summary>
        /// Shows the stay: its admission fields, its transfers and its discharge.
        /// </summary>
        public void Load(InpatientAdmission stay)
        {
            // Admission is assigned even when null. A null stay then leaves every other field as
            // it was.
            Admission = stay;
            if (stay == null)
            {
                return;
            }

            AdmissionDateTime = stay.Datetime;
            // A missing reference becomes 0 for the movement type and null for the two UB-04
            // codes.
            FacilityMovementTypeId = stay.TypeOfMovement != null ? stay.TypeOfMovement.ID : 0;
            AdmissionTypeUb04Id = stay.AdmissionType != null ? stay.AdmissionType.Id : null;
            AdmissionSourceUb04Id = stay.AdmissionSource != null ? stay.AdmissionSource.Id : null;
            // The ward is looked up by ID in Wards so the selection is the list's own instance.
            // The result is null when Wards is unset or has no matching ID.
            SelectedAddWard = stay.WardLocation == null || Wards == null ? null : Wards.FirstOrDefault(w => w.ID == stay.WardLocation.ID);
            RoomBedId = stay.RoomBed;
            ShortDiagnosis = stay.ShortDiagnosis;
            Diagnosis = stay.Diagnosis;
            ReferringProvider = stay.ReferringProvider;
            // The stored flag is nullable, and null reads as not scheduled.
            ScheduledAdmission = stay.ScheduledAdmission == true;
            ExcludeFromDirectory = stay.FacilityDirectoryExclusion;
            SelectedFacilityTreatingSpecialty = stay.FacilityTreatingSpecialtyOnAdmission;
            SelectedAdmittingProvider = stay.AdmittingProviderOnAdmission;
            SelectedAttendingProvider = stay.AttendingPhysicianOnAdmission;

            var movements = stay.InpatientMovements ?? new List<InpatientMovement>();
            Transfers.Clear();
            // Only plain and specialty transfers are listed, sorted by time. Movements with no
            // transaction type are skipped, and so are the admission and discharge movements.
            Transfers.AddRange(movements.Where(m => m.TransactionType != null && (m.TransactionType.Id == AdtMovementTypes.Transfer || m.TransactionType.Id == AdtMovementTypes.SpecialtyTransfer)).OrderBy(m => m.Datetime));
            var changes = movements.Where(m => m.TransactionType != null && m.TransactionType.Id == AdtMovementTypes.SpecialtyTransfer).ToList();
            // The latest specialty transfer wins. For example, specialty transfers at 08:00 and at
            // 14:00 give 14:00. With none, the value is default(DateTime).
            LastProviderSpecialtyChangeDateTime = changes.Count > 0 ? changes.Max(m => m.Datetime) : default(DateTime);

            // The discharge is the movement whose ID equals the admission's
            // DischargeCheckOutMovement. A stay that is not discharged finds none and keeps the
            // previous discharge fields.
            var discharge = movements.FirstOrDefault(m => stay.DischargeCheckOutMovement.HasValue && m.ID == stay.DischargeCheckOutMovement.Value);
            if (discharge != null)
            {
                DischargeDatetime = discharge.Datetime;
                // The type is set before the facility. The type's setter clears the facility when
                // the type is not a transfer out, and the next line then restores the stored
                // facility. BuildMessages sends that facility only while ShowTransferTextBox is
                // true.
                SelectedDischargeMovementType = discharge.TypeOfMovement == null || DischargeMovementTypes == null ? null : DischargeMovementTypes.FirstOrDefault(t => t.ID == discharge.TypeOfMovement.ID);
                SelectedTransferFacility = discharge.TransferFacility;
            }

            // What was loaded is no edit of the discharge.
            dischargeChanged = false;
            RaisePropertyChanged(() => IsDischarged);
            // Called last because it reads Admission and SelectedAddWard, both set above.
            LoadBeds();
        }

        /// <summary>
        /// The free beds of the chosen ward, and the stay's own bed when it is on that ward.
        /// </summary>
        private void LoadBeds()
        {
            // With no ward chosen the list stays empty.
            RoomBeds.Clear();
            if (SelectedAddWard == null)
            {
                return;
            }

            // The stay's own bed is added first, but only when the chosen ward is the stay's ward
            // and a bed is recorded (RoomBed not 0). That way RoomBedId can still match an item in
            // the list.
            if (Admission != null && Admission.WardLocation != null && Admission.WardLocation.ID == SelectedAddWard.ID && Admission.RoomBed != 0)
            {
                RoomBeds.Add(new RoomBed { ID = Admission.RoomBed, Name = Admission.RoomBedName });
            }

            // Beds are added asynchronously when the query answers. Any bed whose ID is already in
            // the list, such as the stay's own bed, is skipped, so no ID appears twice.
            DataQueryService.GetDataItems<RoomBed>("AvailableBeds", SelectedAddWard.ID.ToString()).Buffered(500).Subscribe(beds => RoomBeds.AddRange(beds.Where(b => RoomBeds.All(r => r.ID != b.ID))));
        }

        /// <summary>
        /// The admission change, and the discharge change when the stay is discharged and its
        /// discharge was edited.
        /// </summary>
        public List<IMessage> BuildMessages()
        {
            // Admission must be set before this runs; ExecuteDefaultCommand checks that. The
            // admission change is always the first message.
            var messages = new List<IMessage>
            {
                new ChangePatientAdmission
                {
                    // The patient ID falls back to the workspace's PatientId when the admission
                    // carries no patient. A missing ward is sent as 0, and missing specialty or
                    // providers as null.
                    AdmissionId = Admission.ID,
                    PatientId = Admission.Patient != null ? Admission.Patient.ID : PatientId,
                    AdmissionDateTime = AdmissionDateTime,
                    TransactionType = AdtMovementTypes.Admission,
                    FacilityMovementTypeId = FacilityMovementTypeId,
                    FacilityTreatingSpecialtyId = SelectedFacilityTreatingSpecialty != null ? SelectedFacilityTreatingSpecialty.ID : null,
                    WardLocationId = SelectedAddWard != null ? SelectedAddWard.ID : 0,
                    RoomBedId = RoomBedId,
                    ShortDiagnosis = ShortDiagnosis,
                    ScheduledAdmission = ScheduledAdmission,
                    ExcludeFromDirectory = ExcludeFromDirectory,
                    AdmissionTypeUb04Id = AdmissionTypeUb04Id,
                    AdmissionSourceUb04Id = AdmissionSourceUb04Id,
                    ReferringProvider = ReferringProvider,
                    AttendingPhysicianId = SelectedAttendingProvider != null ? SelectedAttendingProvider.Id : null,
                    AdmittingProviderId = SelectedAdmittingProvider != null ? SelectedAdmittingProvider.Id : null,
                    Diagnosis = Diagnosis
                }
            };

            // The discharge change is added only when all three conditions hold. Value below
            // cannot fail, because IsDischarged has already checked HasValue.
            if (IsDischarged && dischargeChanged && SelectedDischargeMovementType != null)
            {
                messages.Add(new ChangeDischargeMovement
                {
                    AdmissionId = Admission.ID,
                    DischargeId = Admission.DischargeCheckOutMovement.Value,
                    FacilityMovementTypeId = SelectedDischargeMovementType.ID,
                    DischargeDateTime = DischargeDatetime,
                    TransferFacilityId = ShowTransferTextBox && SelectedTransferFacility != null ? SelectedTransferFacility.ID : 0
                });
            }

            return messages;
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing is sent when there are no edits or no stay loaded. The completion observer
            // is still signalled, so the caller is not left waiting.
            if (!IsDirty || Admission == null)
            {
                DefaultCommandCompletedObserver.OnCompleted();
                return;
            }

            IsBusy = true;
            MessageService.Execute(BuildMessages().ToArray()).Subscribe(resp =>
            {
                // Every response must succeed. A single failure shows an error and skips the
                // events and the workspace reset.
                if (resp.All(r => r.ResponseType == ResponseType.Success))
                {
                    EventAggregator.Publish(new InpatientStatusChanged
                    {
                        PatientId = PatientId,
                        AdmissionId = Admission.ID,
                        WardLocationId = SelectedAddWard != null ? SelectedAddWard.ID : 0,
                        RoomBedId = RoomBedId,
                        IsInpatient = !IsDischarged
                    });
                    KeepAlive = false;
                    // On success the view is no longer kept alive, and the patient's workspace is
                    // reset.
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    var code = resp.First(r => r.ResponseType != ResponseType.Success).ResponseCode;
                    // Only the first failing response is reported. Its code is looked up in
                    // AdtErrorStrings, and the raw code is shown when no resource matches. A null
                    // code is looked up as an empty name, because GetString rejects null.
                    RaiseErrorNotification(ToString(), AdtErrorStrings.ResourceManager.GetString(code ?? string.Empty) ?? code);
                }

                // Signalled on success and on failure alike. IsBusy is cleared only when the
                // response stream completes.
                DefaultCommandCompletedObserver.OnCompleted();
            }, () => IsBusy = false);
        }
    }
}
