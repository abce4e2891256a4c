/*
 * Edits the ADT site settings of the current division. On navigation it loads three things and
 * combines them: the division's stored settings record, the full form list and the Final A Sheet
 * defaults. The record is mapped onto this view model's own properties through AutoMapper, and
 * dirty tracking starts once loading finishes. Saving maps the properties back into a single
 * create or change message, chosen by whether a record id is present, and takes the two clinic ids
 * from the autocomplete selections. It then goes back on success or shows a localized error.
 * Cancel asks first when edits are unsaved, and each scalar setting reruns validation on every
 * change.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows.Input;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AdtSiteParameterConfigurationViewModel : SiteParameterEditViewModel
    {
        /// <summary>
        /// Runs before Initialize, so the validator, both search commands and the empty result
        /// lists already exist when the loaded record is mapped in and the view binds.
        /// </summary>
        public AdtSiteParameterConfigurationViewModel()
        {
            Validator = new AdtParameterConfigurationViewModelValidator();

            // Each autocomplete gets its own command and result list so the admission clinic and
            // day surgery lookups do not overwrite each other's suggestions.
            ClinicSearchCommand =
                new DelegateCommand<AutoCompleteSearchCommandArgs>(
                    this.OnClinicSearch);

            DaySurgeryClinicSearchCommand =
                new DelegateCommand<AutoCompleteSearchCommandArgs>(
                    this.OnDaySurgeryClinicSearch);

            // Created empty up front so the autocomplete controls can bind before any search runs.
            ClinicSearchResults = new ObservableCollection<HospitalLocation>();
            DaySurgeryClinicSearchResults = new ObservableCollection<HospitalLocation>();
        }

        /// <summary>
        /// Used as the title of error notifications raised by this screen.
        /// </summary>
        public override string ToString()
        {
            return "ADT Site Parameters Error";
        }

        /// <summary>
        /// Called on navigation. It starts the loads and returns at once; the loaded values are
        /// applied later, from the subscription's callbacks.
        /// </summary>
        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // The base class runs first, and only then is the current division read to build the
            // query key.
            base.Initialize(navigationContext);
            // Cleared only in the completion handler below; no error handler is supplied, so a
            // failing source leaves the screen busy.
            IsBusy = true;

            // Get the ADT Parameters for the Division
            var divParameters = DataQueryService.GetDataItem<GarralinAdtParameters>(
                    "GarralinAdtParameters",
                    AppContext.CurrentDivision.ID.ToString(),
                    true,
                    5);

            // The forms arrive in chunks; Buffered gathers them so the combined callback receives
            // one list rather than single items.
            var adtForms = DataQueryService.GetDataItems<AdtForms>("AdtForms", "Search", "~all").Buffered(500);

            // CombineLatest emits only once all three sources have produced a value, so the three
            // lists are assigned together; on each emission slot 0 is the division parameters,
            // slot 1 the forms and slot 2 the Final A Sheet defaults, matching the argument order.
            ObservableExtensions.Subscribe<IList<object>>(
                Observable.CombineLatest<object>(divParameters, adtForms, Ref.FinalASheetDefault),
                xList =>
                {
                    // Setting this property maps the loaded record onto this view model through
                    // AutoMapper, which raises change notifications and validation for each mapped
                    // field.
                    DivisionParameters = xList[0] as GarralinAdtParameters;
                    // The "as" casts yield null when an item has a different runtime type, leaving
                    // the list empty for binding rather than throwing.
                    AdtFormsList = xList[1] as List<AdtForms>;
                    // If any source emits again, this handler runs again and remaps the whole
                    // record, replacing edits made in the meantime.
                    FinalASheetDefaultList = xList[2] as List<ReferenceData>;
                },
                () =>
                {
                    // The completion handler of CombineLatest runs only after every source has
                    // completed, not after the first combined value, so the screen stays busy
                    // until all three loads finish.
                    IsBusy = false;
                    // Tracking starts after the mapped values are in place, so the loaded record
                    // is the baseline and the initial assignments do not count as user edits.
                    BeginDirtyTracking();
                });
        }

        /// <summary>
        /// Handles the save. It builds exactly one message, sends it, and returns before the
        /// response arrives; the outcome is handled in the subscription callback below.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // Holds a single message in either branch and is converted to an array for the message
            // service.
            List<IMessage> messages = new List<IMessage>();

            // A non-positive id means no settings record exists yet for this division, so a create
            // message is sent; otherwise the loaded record is changed in place.
            if (GarralinAdtParametersId <= 0)
            {
                // Example: a division with no stored record keeps GarralinAdtParametersId at its
                // default of 0, so this branch runs and a create message is sent.
                CreateGarralinAdtParameters createDivisionParams = new CreateGarralinAdtParameters();
                // AutoMapper copies the scalar settings from this view model; the two clinic ids
                // are then overwritten from the selected lookups, so the chosen clinic wins over
                // any id mapped from the bound properties.
                AutoMapper.Mapper.Map(this, createDivisionParams);
                // With no clinic selected the id is sent as null, clearing any earlier choice.
                createDivisionParams.AdmissionRequestClinicId = SelectedClinic != null ? SelectedClinic.ID : null;
                createDivisionParams.DaySurgeryHospitalLocationId = SelectedDaySurgeryClinic != null ? SelectedDaySurgeryClinic.ID : null;
                // After the clinic ids are overwritten, the message holds the mapped scalar
                // settings plus the two lookup ids.
                messages.Add(createDivisionParams);
            }
            else
            {
                // Reached when a record was loaded and its id was mapped onto
                // GarralinAdtParametersId, making it positive.
                ChangeGarralinAdtParameters changeDivisionParams = new ChangeGarralinAdtParameters();
                AutoMapper.Mapper.Map(this, changeDivisionParams);
                changeDivisionParams.AdmissionRequestClinicId = SelectedClinic != null ? SelectedClinic.ID : null;
                changeDivisionParams.DaySurgeryHospitalLocationId = SelectedDaySurgeryClinic != null ? SelectedDaySurgeryClinic.ID : null;
                // The change branch fills its message the same way as the create branch, so any
                // new setting must map into both message types.
                messages.Add(changeDivisionParams);
            }

            // Only one message is ever sent, so the first response is the one that decides
            // success.
            IObservable<List<MessageResponse>> messageSubscriber = MessageService.Execute(messages.ToArray());
            // The callback runs once for each response list the service emits. Nothing else on
            // this screen observes the save, so navigation and error display both happen here.
            ObservableExtensions.Subscribe(
                messageSubscriber,
                (resp) =>
                {
                    // On success the view is released and navigation returns; on failure the
                    // screen stays open so the user can correct and retry.
                    if (resp[0].ResponseType == ResponseType.Success)
                    {
                        // Clearing KeepAlive before GoBack lets the region drop this non-shared
                        // instance instead of caching it with stale edits.
                        this.KeepAlive = false;
                        this.GoBack();
                    }
                    else
                    {
                        // The title comes from ToString. The text is looked up in AdtErrorStrings
                        // by the response code, so a new code needs a matching resource entry for
                        // the notification to show a message.
                        this.RaiseErrorNotification(
                            ToString(),
                            AdtErrorStrings.ResourceManager.GetString(resp[0].ResponseCode));
                    }
                });
        }

        /// <summary>
        /// Leaves the screen without sending anything. All three exit paths in this class clear
        /// KeepAlive before GoBack.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            // Unsaved edits need confirmation before leaving; declining keeps the view open with
            // its edits intact.
            if (this.IsDirty)
            {
                // The callback runs after the user answers. Only a confirmed answer leaves; any
                // other answer does nothing, so the view stays open with its edits.
                ConfirmationRequest.Raise(ConfirmationItem, conf =>
                {
                    if (conf.Confirmed)
                    {
                        // Same release-then-leave order as a successful save, so the discarded
                        // edits are not kept in a cached instance.
                        this.KeepAlive = false;
                        this.GoBack();
                    }
                });
            }
            else
            {
                // Nothing was changed since tracking began, so the screen leaves at once without
                // asking.
                this.KeepAlive = false;
                this.GoBack();
            }
        }

        private List<AdtForms> adtFormsList;
        /// <summary>
        /// A plain List raises no collection events, so the list must be replaced as a whole for
        /// bindings to update; adding items to the existing list would not refresh the view.
        /// </summary>
        public List<AdtForms> AdtFormsList
        {
            get { return adtFormsList; }
            set 
            { 
                adtFormsList = value;
                RaisePropertyChanged(() => AdtFormsList);
            }
        }

        private List<ReferenceData> finalASheetDefaultList;
        /// <summary>
        /// Filled from the third combined source. Like AdtFormsList, it refreshes only when it is
        /// replaced, not when its contents are changed in place.
        /// </summary>
        public List<ReferenceData> FinalASheetDefaultList
        {
            get { return finalASheetDefaultList; }
            set
            {
                finalASheetDefaultList = value;
                RaisePropertyChanged(() => FinalASheetDefaultList);
            }
        }

        /// <summary>
        /// Write-only: it exists so a loaded record can be applied to this view model in one
        /// assignment, and there is nothing to read back.
        /// </summary>
        public GarralinAdtParameters DivisionParameters
        {
            // Each mapped field goes through its own setter below, so one assignment raises a
            // notification and runs Validate once for every mapped property.
            set
            {
                Mapper.Map(value, this);
            }
        }

        private long garralinAdtParametersId;
        /// <summary>
        /// Decides between create and change when saving: zero or less sends a create message, and
        /// a positive id sends a change message.
        /// </summary>
        public long GarralinAdtParametersId
        {
            get { return garralinAdtParametersId; }
            set
            {
                garralinAdtParametersId = value;
                RaisePropertyChanged(() => GarralinAdtParametersId);
                // Every settable field revalidates on change so the validator's rules see the new
                // value at once.
                Validate();
            }
        }

        private string divisionId;
        /// <summary>
        /// Mapped in from the loaded record and out to the save message like the other settings;
        /// nothing in this class sets it directly.
        /// </summary>
        public string DivisionId
        {
            get { return divisionId; }
            set
            {
                divisionId = value;
                RaisePropertyChanged(() => DivisionId);
                Validate();
            }
        }

        private bool requestChartAtAdmission;
        public bool RequestChartAtAdmission
        {
            get { return requestChartAtAdmission; }
            set
            {
                requestChartAtAdmission = value;
                RaisePropertyChanged(() => RequestChartAtAdmission);
                Validate();
            }
        }

        private string admissionRequestClinicId;
        /// <summary>
        /// Holds the id mapped from the loaded record. On save the value sent is always taken from
        /// SelectedClinic instead, so changing only this property does not change the saved clinic.
        /// </summary>
        public string AdmissionRequestClinicId
        {
            get { return admissionRequestClinicId; }
            set
            {
                admissionRequestClinicId = value;
                RaisePropertyChanged(() => AdmissionRequestClinicId);
                Validate();
            }
        }

        private bool useLocatorCards;
        /// <summary>
        /// The boolean settings default to false until the loaded record is mapped in, so a new
        /// record saves false for every flag the user leaves untouched.
        /// </summary>
        public bool UseLocatorCards
        {
            get { return useLocatorCards; }
            set
            {
                useLocatorCards = value;
                RaisePropertyChanged(() => UseLocatorCards);
                Validate();
            }
        }

        private long clinicalRecordBriefFormatId;
        /// <summary>
        /// Non-nullable, so it holds 0 until a record is mapped. For a new record, 0 is the value
        /// sent unless it is edited.
        /// </summary>
        public long ClinicalRecordBriefFormatId
        {
            get { return clinicalRecordBriefFormatId; }
            set
            {
                clinicalRecordBriefFormatId = value;
                RaisePropertyChanged(() => ClinicalRecordBriefFormatId);
                Validate();
            }
        }

        private string finalASheetDefaultId;
        /// <summary>
        /// Stored as a string id and mapped like the other settings; the choices for it are loaded
        /// into FinalASheetDefaultList.
        /// </summary>
        public string FinalASheetDefaultId
        {
            get { return finalASheetDefaultId; }
            set
            {
                finalASheetDefaultId = value;
                RaisePropertyChanged(() => FinalASheetDefaultId);
                Validate();
            }
        }

        private bool createIncompleteChartAtDischarge;
        public bool CreateIncompleteChartAtDischarge
        {
            get { return createIncompleteChartAtDischarge; }
            set
            {
                createIncompleteChartAtDischarge = value;
                RaisePropertyChanged(() => CreateIncompleteChartAtDischarge);
                Validate();
            }
        }

        private int daysToDelinquency;
        /// <summary>
        /// Like the other int settings, it starts at 0 and is sent as 0 for a new record unless
        /// edited; only the validator can reject a value.
        /// </summary>
        public int DaysToDelinquency
        {
            get { return daysToDelinquency; }
            set
            {
                daysToDelinquency = value;
                RaisePropertyChanged(() => DaysToDelinquency);
                Validate();
            }
        }

        private bool billPrepTracked;
        public bool BillPrepTracked
        {
            get { return billPrepTracked; }
            set
            {
                billPrepTracked = value;
                RaisePropertyChanged(() => BillPrepTracked);
                Validate();
            }
        }

        private int censusLockoutDays;
        /// <summary>
        /// Same default-zero behaviour as DaysToDelinquency; whether 0 is accepted is left to the
        /// validator.
        /// </summary>
        public int CensusLockoutDays
        {
            get { return censusLockoutDays; }
            set
            {
                censusLockoutDays = value;
                RaisePropertyChanged(() => CensusLockoutDays);
                Validate();
            }
        }

        private int minimumAgeForAdultPatients;
        /// <summary>
        /// Same default-zero behaviour as the other int settings; any lower or upper bound lives in
        /// the validator, not in this setter.
        /// </summary>
        public int MinimumAgeForAdultPatients
        {
            get { return minimumAgeForAdultPatients; }
            set
            {
                minimumAgeForAdultPatients = value;
                RaisePropertyChanged(() => MinimumAgeForAdultPatients);
                Validate();
            }
        }

        private string daySurgeryHospitalLocationId;
        /// <summary>
        /// As with AdmissionRequestClinicId, the saved value is always replaced by
        /// SelectedDaySurgeryClinic's id, so changing only this property has no effect on what is
        /// stored.
        /// </summary>
        public string DaySurgeryHospitalLocationId
        {
            get { return daySurgeryHospitalLocationId; }
            set
            {
                daySurgeryHospitalLocationId = value;
                RaisePropertyChanged(() => DaySurgeryHospitalLocationId);
                Validate();
            }
        }

        private bool transferInBulletin;
        /// <summary>
        /// The bulletin flags that follow are independent on/off settings. Each one travels to the
        /// save message only through AutoMapper, so a new flag needs a matching member for the
        /// mapping to carry it.
        /// </summary>
        public bool TransferInBulletin
        {
            get { return transferInBulletin; }
            set
            {
                transferInBulletin = value;
                RaisePropertyChanged(() => TransferInBulletin);
                Validate();
            }
        }

        private bool admitAfterDischargeBulletin;
        public bool AdmitAfterDischargeBulletin
        {
            get { return admitAfterDischargeBulletin; }
            set
            {
                admitAfterDischargeBulletin = value;
                RaisePropertyChanged(() => AdmitAfterDischargeBulletin);
                Validate();
            }
        }

        private bool readmissionBulletin;
        public bool ReadmissionBulletin
        {
            get { return readmissionBulletin; }
            set
            {
                readmissionBulletin = value;
                RaisePropertyChanged(() => ReadmissionBulletin);
                Validate();
            }
        }

        private bool readmitWithin24HoursBulletin;
        public bool ReadmitWithin24HoursBulletin
        {
            get { return readmitWithin24HoursBulletin; }
            set
            {
                readmitWithin24HoursBulletin = value;
                RaisePropertyChanged(() => ReadmitWithin24HoursBulletin);
                Validate();
            }
        }

        private bool admission24HoursBulletin;
        /// <summary>
        /// Like the other bulletin flags, it notifies and revalidates on every set, including each
        /// set made while the loaded record is mapped.
        /// </summary>
        public bool Admission24HoursBulletin
        {
            get { return admission24HoursBulletin; }
            set
            {
                admission24HoursBulletin = value;
                RaisePropertyChanged(() => Admission24HoursBulletin);
                Validate();
            }
        }

        private bool admissionDeletedBulletin;
        public bool AdmissionDeletedBulletin
        {
            get { return admissionDeletedBulletin; }
            set
            {
                admissionDeletedBulletin = value;
                RaisePropertyChanged(() => AdmissionDeletedBulletin);
                Validate();
            }
        }

        private bool icuTransferBulletin;
        public bool IcuTransferBulletin
        {
            get { return icuTransferBulletin; }
            set
            {
                icuTransferBulletin = value;
                RaisePropertyChanged(() => IcuTransferBulletin);
                Validate();
            }
        }

        private bool returnToIcuBulletin;
        public bool ReturnToIcuBulletin
        {
            get { return returnToIcuBulletin; }
            set
            {
                returnToIcuBulletin = value;
                RaisePropertyChanged(() => ReturnToIcuBulletin);
                Validate();
            }
        }

        private bool transferOutBulletin;
        public bool TransferOutBulletin
        {
            get { return transferOutBulletin; }
            set
            {
                transferOutBulletin = value;
                RaisePropertyChanged(() => TransferOutBulletin);
                Validate();
            }
        }

        private bool amaDischargeBulletin;
        public bool AmaDischargeBulletin
        {
            get { return amaDischargeBulletin; }
            set
            {
                amaDischargeBulletin = value;
                RaisePropertyChanged(() => AmaDischargeBulletin);
                Validate();
            }
        }

        private bool inpatientDeathBulletin;
        public bool InpatientDeathBulletin
        {
            get { return inpatientDeathBulletin; }
            set
            {
                inpatientDeathBulletin = value;
                RaisePropertyChanged(() => InpatientDeathBulletin);
                Validate();
            }
        }

        private bool daySurgeryPatientsInIce;
        /// <summary>
        /// The InIce flags that follow use the same notify-then-validate setter and reach the save
        /// message only through mapping.
        /// </summary>
        public bool DaySurgeryPatientsInIce
        {
            get { return daySurgeryPatientsInIce; }
            set
            {
                daySurgeryPatientsInIce = value;
                RaisePropertyChanged(() => DaySurgeryPatientsInIce);
                Validate();
            }
        }

        private bool dateChartRecievedInIce;
        public bool DateChartRecievedInIce
        {
            get { return dateChartRecievedInIce; }
            set
            {
                dateChartRecievedInIce = value;
                RaisePropertyChanged(() => DateChartRecievedInIce);
                Validate();
            }
        }

        private bool dateChartTaggedUsedInIce;
        public bool DateChartTaggedUsedInIce
        {
            get { return dateChartTaggedUsedInIce; }
            set
            {
                dateChartTaggedUsedInIce = value;
                RaisePropertyChanged(() => DateChartTaggedUsedInIce);
                Validate();
            }
        }

        private bool dateInsuranceIdentified;
        public bool DateInsuranceIdentified
        {
            get { return dateInsuranceIdentified; }
            set
            {
                dateInsuranceIdentified = value;
                RaisePropertyChanged(() => DateInsuranceIdentified);
                Validate();
            }
        }

        private bool readyToCodeDateInIce;
        public bool ReadyToCodeDateInIce
        {
            get { return readyToCodeDateInIce; }
            set
            {
                readyToCodeDateInIce = value;
                RaisePropertyChanged(() => ReadyToCodeDateInIce);
                Validate();
            }
        }

        private bool dateChartCodedUsedInIce;
        public bool DateChartCodedUsedInIce
        {
            get { return dateChartCodedUsedInIce; }
            set
            {
                dateChartCodedUsedInIce = value;
                RaisePropertyChanged(() => DateChartCodedUsedInIce);
                Validate();
            }
        }

        private bool dateBillPrepUsedInIce;
        /// <summary>
        /// Same pattern as the other InIce flags; it starts false and changes only through mapping
        /// or the bound control.
        /// </summary>
        public bool DateBillPrepUsedInIce
        {
            get { return dateBillPrepUsedInIce; }
            set
            {
                dateBillPrepUsedInIce = value;
                RaisePropertyChanged(() => DateBillPrepUsedInIce);
                Validate();
            }
        }

        private bool dateBilledUsedInIce;
        public bool DateBilledUsedInIce
        {
            get { return dateBilledUsedInIce; }
            set
            {
                dateBilledUsedInIce = value;
                RaisePropertyChanged(() => DateBilledUsedInIce);
                Validate();
            }
        }

        /// <summary>
        /// Null means no time limit has been entered, as distinct from zero.
        /// </summary>
        private int? timeLengthOfReadmission;
        public int? TimeLengthOfReadmission
        {
            get { return timeLengthOfReadmission; }
            set
            {
                timeLengthOfReadmission = value;
                RaisePropertyChanged(() => TimeLengthOfReadmission);
                Validate();
            }
        }

        private int? timeLengthForAdmitDs;
        /// <summary>
        /// Nullable for the same reason as TimeLengthOfReadmission, so an empty entry stays null
        /// rather than becoming 0.
        /// </summary>
        public int? TimeLengthForAdmitDs
        {
            get { return timeLengthForAdmitDs; }
            set
            {
                timeLengthForAdmitDs = value;
                RaisePropertyChanged(() => TimeLengthForAdmitDs);
                Validate();
            }
        }

        private int? timeLengthForReturnToIcu;
        /// <summary>
        /// Also nullable; a cleared entry is kept as null through mapping and saving.
        /// </summary>
        public int? TimeLengthForReturnToIcu
        {
            get { return timeLengthForReturnToIcu; }
            set
            {
                timeLengthForReturnToIcu = value;
                RaisePropertyChanged(() => TimeLengthForReturnToIcu);
                Validate();
            }
        }

        // Clinic AutoComplete Searching commands and fields
        private ObservableCollection<HospitalLocation> clinicSearchResults;
        /// <summary>
        /// The constructor creates an empty collection. The setter raises a change, so a search can
        /// either fill the existing collection or assign a new one, and the binding follows in both
        /// cases.
        /// </summary>
        public ObservableCollection<HospitalLocation> ClinicSearchResults
        {
            get
            {
                return clinicSearchResults;
            }
            set
            {
                clinicSearchResults = value;
                RaisePropertyChanged(() => ClinicSearchResults);
            }
        }

        private ObservableCollection<HospitalLocation> daySurgeryClinicSearchResults;
        /// <summary>
        /// Kept separate from ClinicSearchResults so each autocomplete shows only its own
        /// suggestions.
        /// </summary>
        public ObservableCollection<HospitalLocation> DaySurgeryClinicSearchResults
        {
            get
            {
                return daySurgeryClinicSearchResults;
            }
            set
            {
                daySurgeryClinicSearchResults = value;
                RaisePropertyChanged(() => DaySurgeryClinicSearchResults);
            }
        }

        private HospitalLocation selectedClinic;
        /// <summary>
        /// Unlike the id fields, the clinic selections do not revalidate; they are read only when
        /// saving.
        /// </summary>
        public HospitalLocation SelectedClinic
        {
            get
            {
                return selectedClinic;
            }
            set
            {
                selectedClinic = value;
                RaisePropertyChanged(() => SelectedClinic);
            }
        }

        private HospitalLocation selectedDaySurgeryClinic;
        /// <summary>
        /// Read only when saving, like SelectedClinic; while it is null the day surgery id is sent
        /// as null.
        /// </summary>
        public HospitalLocation SelectedDaySurgeryClinic
        {
            get
            {
                return selectedDaySurgeryClinic;
            }
            set
            {
                selectedDaySurgeryClinic = value;
                RaisePropertyChanged(() => SelectedDaySurgeryClinic);
            }
        }

        /// <summary>
        /// The setter is private and assigned only in the constructor, so the binding target never
        /// changes after construction.
        /// </summary>
        public ICommand ClinicSearchCommand { get; private set; }
        /// <summary>
        /// Wired in the constructor to the day surgery search handler and paired with
        /// DaySurgeryClinicSearchResults.
        /// </summary>
        public ICommand DaySurgeryClinicSearchCommand { get; private set; }
    }
}
