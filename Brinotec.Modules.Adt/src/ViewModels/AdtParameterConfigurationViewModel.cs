/*
 * Holds one division's ADT parameter set for an editing screen, along with the lookup lists and
 * clinic searches that the screen needs. A GarralinAdtParameters object assigned to
 * DivisionParameters is copied by AutoMapper into the matching properties of this same instance.
 * Each of those properties stores its value, raises change notification and reruns validation, so
 * loading a division and editing a field follow the same path. Two autocomplete commands are wired
 * to search handlers. Choosing a HospitalLocation from either result list writes only that
 * location's ID into the stored parameter. Initialize starts dirty tracking on navigation, and
 * Dirty and Valid expose the base class's tracking and validation results to callers.
 */
using AutoMapper;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdtParameterConfigurationViewModel : EditViewModel
    {
        /// <summary>
        /// Every editable parameter below follows the same pattern: store the value, raise change
        /// notification, then call Validate(). This means validation results refresh on every edit
        /// rather than only on save. New parameter properties should follow it so they are checked
        /// the same way.
        /// </summary>
        private string _MessageId;
        /// <summary>
        /// The change event for the new value is raised before Validate() runs, so listeners see
        /// the value first and the refreshed validation state after it.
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

        private long _GarralinAdtParametersId;
        /// <summary>
        /// As a long this identifier reads 0 on a new instance until a mapped or assigned value
        /// replaces it, so 0 is what validation sees before any load.
        /// </summary>
        public long GarralinAdtParametersId
        {
            get { return _GarralinAdtParametersId; }
            set
            {
                _GarralinAdtParametersId = value;
                RaisePropertyChanged(() => GarralinAdtParametersId);
                Validate();
            }
        }

        private string _DivisionId;
        public string DivisionId
        {
            get { return _DivisionId; }
            set
            {
                _DivisionId = value;
                RaisePropertyChanged(() => DivisionId);
                Validate();
            }
        }

        private bool _RequestChartAtAdmission;
        /// <summary>
        /// Like every bool parameter in this class, this starts false on a new instance, so a fresh
        /// view model has every flag switched off until values are mapped or set.
        /// </summary>
        public bool RequestChartAtAdmission
        {
            get { return _RequestChartAtAdmission; }
            set
            {
                _RequestChartAtAdmission = value;
                RaisePropertyChanged(() => RequestChartAtAdmission);
                Validate();
            }
        }

        private string _AdmissionRequestClinicId;
        /// <summary>
        /// Also written by the SelectedClinic setter. Setting this ID directly, for example through
        /// mapping, does not update SelectedClinic, so the stored ID and the selected object can
        /// differ until a clinic is chosen again.
        /// </summary>
        public string AdmissionRequestClinicId
        {
            get { return _AdmissionRequestClinicId; }
            set
            {
                _AdmissionRequestClinicId = value;
                RaisePropertyChanged(() => AdmissionRequestClinicId);
                Validate();
            }
        }

        private bool _UseLocatorCards;
        public bool UseLocatorCards
        {
            get { return _UseLocatorCards; }
            set
            {
                _UseLocatorCards = value;
                RaisePropertyChanged(() => UseLocatorCards);
                Validate();
            }
        }

        /// <summary>
        /// This long identifier defaults to 0 until a value is mapped or chosen, so 0 is what
        /// validation sees for a fresh instance.
        /// </summary>
        private long _ClinicalRecordBriefFormatId;
        public long ClinicalRecordBriefFormatId
        {
            get { return _ClinicalRecordBriefFormatId; }
            set
            {
                _ClinicalRecordBriefFormatId = value;
                RaisePropertyChanged(() => ClinicalRecordBriefFormatId);
                Validate();
            }
        }

        private string _FinalASheetDefaultId;
        /// <summary>
        /// Stored as a string ID. The setter does not look the value up in FinalASheetDefaultList,
        /// so any check that the ID is present there is left to the validator.
        /// </summary>
        public string FinalASheetDefaultId
        {
            get { return _FinalASheetDefaultId; }
            set
            {
                _FinalASheetDefaultId = value;
                RaisePropertyChanged(() => FinalASheetDefaultId);
                Validate();
            }
        }

        private bool _CreateIncompleteChartAtDischarge;
        public bool CreateIncompleteChartAtDischarge
        {
            get { return _CreateIncompleteChartAtDischarge; }
            set
            {
                _CreateIncompleteChartAtDischarge = value;
                RaisePropertyChanged(() => CreateIncompleteChartAtDischarge);
                Validate();
            }
        }

        /// <summary>
        /// This and the other int counts default to 0 on a new instance. Any lower bound is
        /// enforced only through the validator.
        /// </summary>
        private int _DaysToDelinquency;
        public int DaysToDelinquency
        {
            get { return _DaysToDelinquency; }
            set
            {
                _DaysToDelinquency = value;
                RaisePropertyChanged(() => DaysToDelinquency);
                Validate();
            }
        }

        private bool _BillPrepTracked;
        public bool BillPrepTracked
        {
            get { return _BillPrepTracked; }
            set
            {
                _BillPrepTracked = value;
                RaisePropertyChanged(() => BillPrepTracked);
                Validate();
            }
        }

        private int _CensusLockoutDays;
        public int CensusLockoutDays
        {
            get { return _CensusLockoutDays; }
            set
            {
                _CensusLockoutDays = value;
                RaisePropertyChanged(() => CensusLockoutDays);
                Validate();
            }
        }

        private int _MinimumAgeForAdultPatients;
        public int MinimumAgeForAdultPatients
        {
            get { return _MinimumAgeForAdultPatients; }
            set
            {
                _MinimumAgeForAdultPatients = value;
                RaisePropertyChanged(() => MinimumAgeForAdultPatients);
                Validate();
            }
        }

        private string _DaySurgeryHospitalLocationId;
        /// <summary>
        /// Written by the SelectedDaySurgeryClinic setter in the same way as
        /// AdmissionRequestClinicId. Assigning it directly leaves SelectedDaySurgeryClinic
        /// unchanged.
        /// </summary>
        public string DaySurgeryHospitalLocationId
        {
            get { return _DaySurgeryHospitalLocationId; }
            set
            {
                _DaySurgeryHospitalLocationId = value;
                RaisePropertyChanged(() => DaySurgeryHospitalLocationId);
                Validate();
            }
        }

        private bool _TransferInBulletin;
        /// <summary>
        /// The bulletin flags from here on are separate booleans. No setter changes any other flag,
        /// so combinations between them are constrained only by the validator.
        /// </summary>
        public bool TransferInBulletin
        {
            get { return _TransferInBulletin; }
            set
            {
                _TransferInBulletin = value;
                RaisePropertyChanged(() => TransferInBulletin);
                Validate();
            }
        }

        private bool _AdmitAfterDischargeBulletin;
        public bool AdmitAfterDischargeBulletin
        {
            get { return _AdmitAfterDischargeBulletin; }
            set
            {
                _AdmitAfterDischargeBulletin = value;
                RaisePropertyChanged(() => AdmitAfterDischargeBulletin);
                Validate();
            }
        }

        private bool _ReadmissionBulletin;
        public bool ReadmissionBulletin
        {
            get { return _ReadmissionBulletin; }
            set
            {
                _ReadmissionBulletin = value;
                RaisePropertyChanged(() => ReadmissionBulletin);
                Validate();
            }
        }

        private bool _ReadmitWithin24HoursBulletin;
        public bool ReadmitWithin24HoursBulletin
        {
            get { return _ReadmitWithin24HoursBulletin; }
            set
            {
                _ReadmitWithin24HoursBulletin = value;
                RaisePropertyChanged(() => ReadmitWithin24HoursBulletin);
                Validate();
            }
        }

        private bool _Admission24HoursBulletin;
        public bool Admission24HoursBulletin
        {
            get { return _Admission24HoursBulletin; }
            set
            {
                _Admission24HoursBulletin = value;
                RaisePropertyChanged(() => Admission24HoursBulletin);
                Validate();
            }
        }

        private bool _AdmissionDeletedBulletin;
        public bool AdmissionDeletedBulletin
        {
            get { return _AdmissionDeletedBulletin; }
            set
            {
                _AdmissionDeletedBulletin = value;
                RaisePropertyChanged(() => AdmissionDeletedBulletin);
                Validate();
            }
        }

        private bool _IcuTransferBulletin;
        public bool IcuTransferBulletin
        {
            get { return _IcuTransferBulletin; }
            set
            {
                _IcuTransferBulletin = value;
                RaisePropertyChanged(() => IcuTransferBulletin);
                Validate();
            }
        }

        private bool _ReturnToIcuBulletin;
        public bool ReturnToIcuBulletin
        {
            get { return _ReturnToIcuBulletin; }
            set
            {
                _ReturnToIcuBulletin = value;
                RaisePropertyChanged(() => ReturnToIcuBulletin);
                Validate();
            }
        }

        private bool _TransferOutBulletin;
        public bool TransferOutBulletin
        {
            get { return _TransferOutBulletin; }
            set
            {
                _TransferOutBulletin = value;
                RaisePropertyChanged(() => TransferOutBulletin);
                Validate();
            }
        }

        private bool _AmaDischargeBulletin;
        public bool AmaDischargeBulletin
        {
            get { return _AmaDischargeBulletin; }
            set
            {
                _AmaDischargeBulletin = value;
                RaisePropertyChanged(() => AmaDischargeBulletin);
                Validate();
            }
        }

        private bool _InpatientDeathBulletin;
        public bool InpatientDeathBulletin
        {
            get { return _InpatientDeathBulletin; }
            set
            {
                _InpatientDeathBulletin = value;
                RaisePropertyChanged(() => InpatientDeathBulletin);
                Validate();
            }
        }

        private bool _DaySurgeryPatientsInIce;
        /// <summary>
        /// The InIce flags that follow are independent switches like the bulletin flags above. Each
        /// one stores, notifies and revalidates on its own.
        /// </summary>
        public bool DaySurgeryPatientsInIce
        {
            get { return _DaySurgeryPatientsInIce; }
            set
            {
                _DaySurgeryPatientsInIce = value;
                RaisePropertyChanged(() => DaySurgeryPatientsInIce);
                Validate();
            }
        }

        private bool _DateChartRecievedInIce;
        public bool DateChartRecievedInIce
        {
            get { return _DateChartRecievedInIce; }
            set
            {
                _DateChartRecievedInIce = value;
                RaisePropertyChanged(() => DateChartRecievedInIce);
                Validate();
            }
        }

        private bool _DateChartTaggedUsedInIce;
        public bool DateChartTaggedUsedInIce
        {
            get { return _DateChartTaggedUsedInIce; }
            set
            {
                _DateChartTaggedUsedInIce = value;
                RaisePropertyChanged(() => DateChartTaggedUsedInIce);
                Validate();
            }
        }

        private bool _DateInsuranceIdentified;
        public bool DateInsuranceIdentified
        {
            get { return _DateInsuranceIdentified; }
            set
            {
                _DateInsuranceIdentified = value;
                RaisePropertyChanged(() => DateInsuranceIdentified);
                Validate();
            }
        }

        private bool _ReadyToCodeDateInIce;
        public bool ReadyToCodeDateInIce
        {
            get { return _ReadyToCodeDateInIce; }
            set
            {
                _ReadyToCodeDateInIce = value;
                RaisePropertyChanged(() => ReadyToCodeDateInIce);
                Validate();
            }
        }

        private bool _DateChartCodedUsedInIce;
        public bool DateChartCodedUsedInIce
        {
            get { return _DateChartCodedUsedInIce; }
            set
            {
                _DateChartCodedUsedInIce = value;
                RaisePropertyChanged(() => DateChartCodedUsedInIce);
                Validate();
            }
        }

        private bool _DateBillPrepUsedInIce;
        public bool DateBillPrepUsedInIce
        {
            get { return _DateBillPrepUsedInIce; }
            set
            {
                _DateBillPrepUsedInIce = value;
                RaisePropertyChanged(() => DateBillPrepUsedInIce);
                Validate();
            }
        }

        private bool _DateBilledUsedInIce;
        public bool DateBilledUsedInIce
        {
            get { return _DateBilledUsedInIce; }
            set
            {
                _DateBilledUsedInIce = value;
                RaisePropertyChanged(() => DateBilledUsedInIce);
                Validate();
            }
        }

        /// <summary>
        /// Kept nullable so that an empty field stays null instead of becoming 0.
        /// </summary>
        private int? _TimeLengthOfReadmission;
        public int? TimeLengthOfReadmission
        {
            get { return _TimeLengthOfReadmission; }
            set
            {
                _TimeLengthOfReadmission = value;
                RaisePropertyChanged(() => TimeLengthOfReadmission);
                Validate();
            }
        }

        private int? _TimeLengthForAdmitDs;
        /// <summary>
        /// As with TimeLengthOfReadmission, null and 0 are different states here: null means no
        /// value has been entered, while 0 is a value the validator will see.
        /// </summary>
        public int? TimeLengthForAdmitDs
        {
            get { return _TimeLengthForAdmitDs; }
            set
            {
                _TimeLengthForAdmitDs = value;
                RaisePropertyChanged(() => TimeLengthForAdmitDs);
                Validate();
            }
        }

        private int? _TimeLengthForReturnToIcu;
        public int? TimeLengthForReturnToIcu
        {
            get { return _TimeLengthForReturnToIcu; }
            set
            {
                _TimeLengthForReturnToIcu = value;
                RaisePropertyChanged(() => TimeLengthForReturnToIcu);
                Validate();
            }
        }

        /// <summary>
        /// Backing fields for the lookup lists. Their property setters notify the view but do not
        /// call Validate(), so replacing a list never changes validation results.
        /// </summary>
        private List<AdtForms> adtFormsList;
        private List<ReferenceData> finalASheetDefaultList;

        public AdtParameterConfigurationViewModel()
            : base()
        {
            // The validator is assigned before anything else so that Validate() calls made by
            // property setters have rules to run.
            this.Validator = new AdtParameterConfigurationViewModelValidator();
            // DelegateCommand is created without a can-execute predicate, so the command is always
            // enabled and passes the AutoCompleteSearchCommandArgs from the view straight to
            // OnClinicSearch.
            ClinicSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnClinicSearch);
            // A second command with its own handler keeps the day-surgery search apart from the
            // admission clinic search, even though both take the same argument type.
            DaySurgeryClinicSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnDaySurgeryClinicSearch);
            // The result collections are created up front, so bound autocomplete lists start empty
            // rather than null.
            ClinicSearchResults = new ObservableCollection<HospitalLocation>();
            DaySurgeryClinicSearchResults = new ObservableCollection<HospitalLocation>();
        }

        /// <summary>
        /// Lets a caller start dirty tracking outside of navigation, which otherwise starts it in
        /// Initialize.
        /// </summary>
        public void BeginTracking()
        {
            base.BeginDirtyTracking();
        }

        /// <summary>
        /// Hides the base member and exposes the dirty-tracking state read-only.
        /// </summary>
        public new bool Dirty
        {
            get { return base.IsDirty; }
        }

        /// <summary>
        /// Hides the base member. Each read runs the validator again over the current values, so
        /// the result always reflects the latest edit.
        /// </summary>
        public new bool Valid
        {
            // Because each read calls Validate(), a binding or caller that reads Valid several
            // times runs the full rule set each time, and a validator that publishes errors will
            // refresh them on every read.
            get { return base.Validate(); }
        }

        /// <summary>
        /// Only assigning a new list raises a change. Adding to or removing from the existing List
        /// does not notify the view.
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

        /// <summary>
        /// Supplies the choices for FinalASheetDefaultId. Replacing the list notifies the view but
        /// does not revalidate, and changing the contents of the existing List raises no change.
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
        /// Write-only. AutoMapper copies the division's values into this existing instance instead
        /// of replacing it, so views bound to this view model keep their bindings. Each copied
        /// value passes through its property setter, so it raises change notification and triggers
        /// validation.
        /// </summary>
        public GarralinAdtParameters DivisionParameters
        {
            // Mapper is AutoMapper's static entry point, so a map from GarralinAdtParameters to
            // this view model must be configured before this setter is used. Each mapped member
            // goes through its own setter, so loading one division triggers one Validate() call
            // for every mapped parameter.
            set { Mapper.Map(value,this); }
        }

        private ObservableCollection<HospitalLocation> clinicSearchResults;
        public ObservableCollection<HospitalLocation> ClinicSearchResults
        {
            // Unlike the List properties, this ObservableCollection raises its own
            // collection-changed events. Adding or removing items updates the view, and replacing
            // the whole collection is announced by the setter.
            get { return clinicSearchResults; }
            set
            {
                clinicSearchResults = value;
                RaisePropertyChanged(() => ClinicSearchResults);
            }
        }

        private ObservableCollection<HospitalLocation> daySurgeryClinicSearchResults;
        public ObservableCollection<HospitalLocation> DaySurgeryClinicSearchResults
        {
            // Separate from ClinicSearchResults, so results from the day-surgery search and the
            // admission clinic search never share one list.
            get { return daySurgeryClinicSearchResults; }
            set
            {
                daySurgeryClinicSearchResults = value;
                RaisePropertyChanged(() => DaySurgeryClinicSearchResults);
            }
        }

        private HospitalLocation selectedClinic;
        public HospitalLocation SelectedClinic
        {
            get { return selectedClinic; }
            set
            {
                // The field is assigned before notification, so a handler that reads
                // SelectedClinic during the event already sees the new object. Choosing a location
                // therefore raises two changes: SelectedClinic first, then
                // AdmissionRequestClinicId with its validation.
                selectedClinic = value;
                RaisePropertyChanged(() => SelectedClinic);
                // Only the clinic's ID is stored as the parameter. Clearing the selection to null
                // also clears the ID, and that setter revalidates.
                AdmissionRequestClinicId = value == null ? null : value.ID;
            }
        }

        private HospitalLocation selectedDaySurgeryClinic;
        public HospitalLocation SelectedDaySurgeryClinic
        {
            get { return selectedDaySurgeryClinic; }
            set
            {
                // Assigning the field first and notifying before the ID is copied keeps the same
                // order as SelectedClinic.
                selectedDaySurgeryClinic = value;
                RaisePropertyChanged(() => SelectedDaySurgeryClinic);
                // A null selection clears DaySurgeryHospitalLocationId to null, and that setter
                // then revalidates. A chosen location contributes only its ID, not the object
                // itself.
                DaySurgeryHospitalLocationId = value == null ? null : value.ID;
            }
        }

        /// <summary>
        /// The private setter means the commands are fixed at construction and cannot be swapped by
        /// bound views.
        /// </summary>
        public ICommand ClinicSearchCommand { get;private set; }
        public ICommand DaySurgeryClinicSearchCommand { get;private set; }

        /// <summary>
        /// Navigating to the screen starts dirty tracking and puts focus on the default control
        /// rather than the secondary one.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The navigationContext argument is not read, so every navigation to this view does
            // the same three things regardless of where it came from.
            base.BeginDirtyTracking();
            // Secondary focus is cleared before default focus is set, so after Initialize only the
            // default focus flag is true.
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }
    }
}
