/*
 * Drives the new-patient registration screen. Initialize loads eleven reference lists and the
 * division's registration parameters together. It fills the pick lists, then adds the division's
 * required-field rules to the validator, and starts dirty tracking only once every source has
 * completed. Every field setter re-validates, and the race and ethnicity grids re-validate through
 * their selection-changed commands. The default command validates, builds a RegisterPatient
 * message with CreateRegisterMessage and sends it, then either opens the new patient's workspace
 * or shows the error for the returned response code. Three autocomplete searches feed the tribe,
 * community and language boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Registers a new patient at the current division: name, SSN, health record number,
    /// demographics, address, community, tribe, primary language, race and ethnicity. On success
    /// the new patient's workspace opens.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RegisterPatientViewModel : EditViewModel
    {
        /// <summary>
        /// Pick-list sources, replaced as a whole in Initialize; each matching property raises
        /// change notice when it is set.
        /// </summary>
        private List<ReferenceData> sexList;
        private List<ReferenceData> suffixList;
        private List<ReferenceData> maritalStatusList;
        private List<ReferenceData> reasonForNoSsnList;
        private List<ReferenceData> patientEligibilityList;
        private List<ReferenceData> beneficiaryList;
        private List<ReferenceData> stateList;
        private List<ReferenceData> patientResidenceList;
        private List<ReferenceData> raceList;
        private List<ReferenceData> ethnicityList;
        private List<ReferenceData> collectionMethodList;
        /// <summary>
        /// Rows of the race and ethnicity grids, each holding a picked id and a collection method
        /// id; rows with no id picked are dropped when the message is built.
        /// </summary>
        private ObservableCollection<RaceInformation> selectedRaceList;
        private ObservableCollection<EthnicityInformation> selectedEthnicityList;
        /// <summary>
        /// Target collections for the three autocomplete searches; each handler passes one of them
        /// to SearchResults.Fill.
        /// </summary>
        private ObservableCollection<Tribe> tribeList;
        private ObservableCollection<Community> communitySearchResults;
        private ObservableCollection<Languages> languageSearchResults;

        public RegisterPatientViewModel()
        {
            // Assigned before any property is set, because the DateOfBirth and joining-date
            // setters below call Validate(). OnRegistrationParametersLoaded later casts Validator
            // back to this type to add rules.
            Validator = new RegisterPatientViewModelValidator();
            // Birth and joining dates are bounded from this fixed earliest date up to today.
            MinDateValue = DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture);
            // InvariantCulture above makes the month-first string parse the same way under any
            // machine locale. The upper bound is today, read once here.
            MaxDateValue = DateTime.Today;
            // Both dates start at today, which lies inside MinDateValue..MaxDateValue.
            DateOfBirth = DateTime.Today;
            PresentCommunityjoiningDate = DateTime.Today;

            // Each grid starts with one blank row so there is always a row to pick into. New rows,
            // here and in the add commands, carry collection method id "1".
            SelectedRaceList = new ObservableCollection<RaceInformation> { new RaceInformation { CollectionMethodId = "1" } };
            SelectedEthnicityList = new ObservableCollection<EthnicityInformation> { new EthnicityInformation { CollectionMethodId = "1" } };
            TribeList = new ObservableCollection<Tribe>();
            CommunitySearchResults = new ObservableCollection<Community>();
            LanguageSearchResults = new ObservableCollection<Languages>();
            // The race and ethnicity rules join against these lists, so they are never null.
            RaceList = new List<ReferenceData>();
            EthnicityList = new List<ReferenceData>();

            // The add button is enabled only on the last row: with three rows, only the row at
            // index 2 passes the check. The row passed in is used only for that check; execution
            // always appends a new blank row at the end.
            AddRaceCommand = new DelegateCommand<RaceInformation>(r => SelectedRaceList.Add(new RaceInformation { CollectionMethodId = "1" }),
                                                                  r => SelectedRaceList.IndexOf(r) == SelectedRaceList.Count - 1);
            AddEthnicityCommand = new DelegateCommand<EthnicityInformation>(e => SelectedEthnicityList.Add(new EthnicityInformation { CollectionMethodId = "1" }),
                                                                            e => SelectedEthnicityList.IndexOf(e) == SelectedEthnicityList.Count - 1);
            // Picking a race or ethnicity changes a row object, not a property of this view model,
            // so no setter runs. These commands call Validate() so the rules see the new
            // selection.
            RaceSelectionChangedCommand = new DelegateCommand<object>(a => Validate());
            EthnicitySelectionChangedCommand = new DelegateCommand<object>(a => Validate());

            // Each autocomplete box sends its typed text to one of the search handlers near the
            // end of the class.
            TribeSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnTribeSearch);
            CommunitySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnCommunitySearch);
            LanguageSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnLanguageSearch);
        }

        /// <summary>
        /// Set by ExecuteDefaultCommand just before sending, so the last message built stays
        /// reachable afterwards.
        /// </summary>
        public RegisterPatient RegisterMessage { get; set; }

        /// <summary>
        /// Supplied by the MEF import after construction; it is used only once a registration has
        /// succeeded.
        /// </summary>
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        /// <summary>
        /// Allowed range for DateOfBirth and PresentCommunityjoiningDate, both set in the
        /// constructor.
        /// </summary>
        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

        public ICommand AddRaceCommand { get; private set; }
        public ICommand RaceSelectionChangedCommand { get; private set; }
        public ICommand AddEthnicityCommand { get; private set; }
        public ICommand EthnicitySelectionChangedCommand { get; private set; }
        public ICommand TribeSearchCommand { get; private set; }
        public ICommand CommunitySearchCommand { get; private set; }
        public ICommand LanguageSearchCommand { get; private set; }

        public List<ReferenceData> SexList
        {
            get { return sexList; }
            set
            {
                sexList = value;
                RaisePropertyChanged(() => SexList);
            }
        }

        public List<ReferenceData> SuffixList
        {
            get { return suffixList; }
            set
            {
                suffixList = value;
                RaisePropertyChanged(() => SuffixList);
            }
        }

        public List<ReferenceData> MaritalStatusList
        {
            get { return maritalStatusList; }
            set
            {
                maritalStatusList = value;
                RaisePropertyChanged(() => MaritalStatusList);
            }
        }

        public List<ReferenceData> ReasonForNoSsnList
        {
            get { return reasonForNoSsnList; }
            set
            {
                reasonForNoSsnList = value;
                RaisePropertyChanged(() => ReasonForNoSsnList);
            }
        }

        public List<ReferenceData> PatientEligibilityList
        {
            get { return patientEligibilityList; }
            set
            {
                patientEligibilityList = value;
                RaisePropertyChanged(() => PatientEligibilityList);
            }
        }

        public List<ReferenceData> BeneficiaryList
        {
            get { return beneficiaryList; }
            set
            {
                beneficiaryList = value;
                RaisePropertyChanged(() => BeneficiaryList);
            }
        }

        public List<ReferenceData> StateList
        {
            get { return stateList; }
            set
            {
                stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }

        public List<ReferenceData> PatientResidenceList
        {
            get { return patientResidenceList; }
            set
            {
                patientResidenceList = value;
                RaisePropertyChanged(() => PatientResidenceList);
            }
        }

        /// <summary>
        /// Holds only active races once Initialize has run; the constructor's empty list covers the
        /// time before the load.
        /// </summary>
        public List<ReferenceData> RaceList
        {
            get { return raceList; }
            set
            {
                raceList = value;
                RaisePropertyChanged(() => RaceList);
            }
        }

        public List<ReferenceData> EthnicityList
        {
            get { return ethnicityList; }
            set
            {
                ethnicityList = value;
                RaisePropertyChanged(() => EthnicityList);
            }
        }

        public List<ReferenceData> CollectionMethodList
        {
            get { return collectionMethodList; }
            set
            {
                collectionMethodList = value;
                RaisePropertyChanged(() => CollectionMethodList);
            }
        }

        /// <summary>
        /// Replacing the whole collection raises change notice here; adding rows is reported by the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<RaceInformation> SelectedRaceList
        {
            get { return selectedRaceList; }
            set
            {
                selectedRaceList = value;
                RaisePropertyChanged(() => SelectedRaceList);
            }
        }

        public ObservableCollection<EthnicityInformation> SelectedEthnicityList
        {
            get { return selectedEthnicityList; }
            set
            {
                selectedEthnicityList = value;
                RaisePropertyChanged(() => SelectedEthnicityList);
            }
        }

        public ObservableCollection<Tribe> TribeList
        {
            get { return tribeList; }
            set
            {
                tribeList = value;
                RaisePropertyChanged(() => TribeList);
            }
        }

        public ObservableCollection<Community> CommunitySearchResults
        {
            get { return communitySearchResults; }
            set
            {
                communitySearchResults = value;
                RaisePropertyChanged(() => CommunitySearchResults);
            }
        }

        public ObservableCollection<Languages> LanguageSearchResults
        {
            get { return languageSearchResults; }
            set
            {
                languageSearchResults = value;
                RaisePropertyChanged(() => LanguageSearchResults);
            }
        }

        /// <summary>
        /// Passed as the first argument of RaiseErrorNotification when registration fails.
        /// </summary>
        public override string ToString()
        {
            return "Register Patient";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // IsBusy is raised here and lowered only in the completion callback below, once every
            // source has completed.
            IsBusy = true;

            // Keyed by the current division's ID, formatted with InvariantCulture so the key text
            // does not depend on locale. The other two arguments are passed as they stand.
            var regParams = DataQueryService.GetDataItem<RegistrationParameters>("RegistrationParameters", AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture), false, 480);

            // The indices below follow the argument order of CombineLatest.
            Observable.CombineLatest<object>(
                    Ref.Sex,
                    Ref.Suffix,
                    Ref.MaritalStatus,
                    Ref.ReasonForNoSSN,
                    Ref.PatientEligibility,
                    Ref.Beneficiary,
                    Ref.State,
                    Ref.PatientResidence,
                    Ref.Race,
                    Ref.Ethnicity,
                    Ref.RaceAndEthnicityCollectionMethod,
                    regParams)
                .Subscribe(xlist =>
                {
                    // CombineLatest emits once every source has produced a value, and again
                    // whenever any source emits later. This block can therefore run more than
                    // once, and each run replaces all the lists.
                    SexList = xlist[0] as List<ReferenceData>;
                    SuffixList = xlist[1] as List<ReferenceData>;
                    MaritalStatusList = xlist[2] as List<ReferenceData>;
                    ReasonForNoSsnList = xlist[3] as List<ReferenceData>;
                    PatientEligibilityList = xlist[4] as List<ReferenceData>;
                    BeneficiaryList = xlist[5] as List<ReferenceData>;
                    StateList = xlist[6] as List<ReferenceData>;
                    PatientResidenceList = xlist[7] as List<ReferenceData>;
                    // Inactive races are not offered, as on the personal detail editor.
                    RaceList = (xlist[8] as List<ReferenceData>).Where(x => !x.Inactive).ToList();
                    EthnicityList = xlist[9] as List<ReferenceData>;
                    CollectionMethodList = xlist[10] as List<ReferenceData>;
                    // Index 11 is the twelfth source, regParams; if this is null, the method's
                    // early return handles it.
                    OnRegistrationParametersLoaded(xlist[11] as RegistrationParameters);
                },
                () =>
                {
                    // Rx completes CombineLatest only after all twelve sources complete. So dirty
                    // tracking starts after the loaded lists are in place, and loading them does
                    // not count as an edit. Default focus is requested last.
                    BeginDirtyTracking();
                    IsBusy = false;
                    SetDefaultFocus = true;
                });
        }

        /// <summary>
        /// Adds the division's required race and ethnicity rules of the patient files to the
        /// validator.
        /// </summary>
        private void OnRegistrationParametersLoaded(RegistrationParameters regParams)
        {
            // With no parameters, or no site list, the validator keeps only the rules it was
            // constructed with.
            if (regParams == null || regParams.MandatoryFieldsSite == null)
            {
                return;
            }

            // Only entries whose file name is exactly one of these two strings supply rules; the
            // comparison is case-sensitive. The query is lazy and runs when its consumer
            // enumerates it.
            var mandatoryFields = regParams.MandatoryFieldsSite.Where(file => file.SiteRequiredFileName == "VA PATIENT" || file.SiteRequiredFileName == "PATIENT");
            ((RegisterPatientViewModelValidator)Validator).AddRequiredRules(mandatoryFields);
        }

        /// <summary>
        /// Builds the RegisterPatient message: the registered map fills the fields, the division,
        /// tribe, community and language; the rows with a race or ethnicity picked fill the two
        /// dictionaries (id to collection method).
        /// </summary>
        public RegisterPatient CreateRegisterMessage()
        {
            // Map copies the view model's values through the configured AutoMapper map. The two
            // dictionaries are assigned after it, so they replace whatever Map left in those
            // properties.
            var message = new RegisterPatient();
            Mapper.Map(this, message);

            message.RaceInformation = new Dictionary<string, string>();
            // Rows with a null or empty RaceId, such as the blank last row, are skipped. Example:
            // rows (R1, "1") and (empty, "1") give one entry, R1 → "1". Dictionary.Add throws
            // ArgumentException if two rows carry the same race id.
            foreach (var race in SelectedRaceList.Where(x => !string.IsNullOrEmpty(x.RaceId)))
            {
                message.RaceInformation.Add(race.RaceId, race.CollectionMethodId);
            }

            message.EthnicityInformation = new Dictionary<string, string>();
            // Same rule for ethnicity: blank rows are skipped, and a repeated ethnicity id makes
            // Add throw.
            foreach (var ethnicity in SelectedEthnicityList.Where(x => !string.IsNullOrEmpty(x.EthnicityId)))
            {
                message.EthnicityInformation.Add(ethnicity.EthnicityId, ethnicity.CollectionMethodId);
            }

            return message;
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing is sent while Validate() reports a failure.
            if (!Validate())
            {
                return;
            }

            IsBusy = true;
            // Built at send time, so the message carries the field values as they are at this
            // moment.
            RegisterMessage = CreateRegisterMessage();
            // Exactly one message is sent, so res[0] is its response.
            MessageService.Execute(new IMessage[] { RegisterMessage }).Subscribe(res =>
            {
                IsBusy = false;
                // Success alone is not enough. The response must also carry the EntityId that
                // opens the new patient's workspace; otherwise the failure branch runs.
                if (res[0].ResponseType == ResponseType.Success && !string.IsNullOrEmpty(res[0].EntityId))
                {
                    // The new patient opens in its workspace; this screen is not kept.
                    KeepAlive = false;
                    // KeepAlive is cleared first, so this registration screen is released rather
                    // than kept once the workspace opens.
                    PatientWorkspaceService.OpenPatientWorkspace(res[0].EntityId);
                }
                else
                {
                    // The response code is used as a resource name. ResourceManager.GetString
                    // returns null when no resource has that name.
                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                // Signalled on both branches, so whatever waits on the default command learns it
                // has finished.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        private void OnTribeSearch(AutoCompleteSearchCommandArgs args)
        {
            // The typed text goes to the Tribe Search query; SearchResults.Fill gets that query,
            // the args and TribeList as its target.
            SearchResults.Fill(DataQueryService.GetDataItems<Tribe>("Tribe", "Search", args.SearchText), args, TribeList);
        }

        private void OnCommunitySearch(AutoCompleteSearchCommandArgs args)
        {
            // Same pattern for communities, with CommunitySearchResults as the target.
            SearchResults.Fill(DataQueryService.GetDataItems<Community>("Community", "Search", args.SearchText), args, CommunitySearchResults);
        }

        private void OnLanguageSearch(AutoCompleteSearchCommandArgs args)
        {
            // The query name is "Language" while the item type is Languages; results go to
            // LanguageSearchResults.
            SearchResults.Fill(DataQueryService.GetDataItems<Languages>("Language", "Search", args.SearchText), args, LanguageSearchResults);
        }

        /// <summary>
        /// Every field below follows one pattern: store the value, raise change notice, then run
        /// Validate(). Errors therefore refresh on each edit, including the constructor's date
        /// defaults.
        /// </summary>
        private string _MessageId;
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

        private string _LastName;
        public string LastName
        {
            get { return _LastName; }
            set
            {
                _LastName = value;
                RaisePropertyChanged(() => LastName);
                Validate();
            }
        }

        private string _FirstName;
        public string FirstName
        {
            get { return _FirstName; }
            set
            {
                _FirstName = value;
                RaisePropertyChanged(() => FirstName);
                Validate();
            }
        }

        private string _MiddleInitial;
        public string MiddleInitial
        {
            get { return _MiddleInitial; }
            set
            {
                _MiddleInitial = value;
                RaisePropertyChanged(() => MiddleInitial);
                Validate();
            }
        }

        private string _Suffix;
        public string Suffix
        {
            get { return _Suffix; }
            set
            {
                _Suffix = value;
                RaisePropertyChanged(() => Suffix);
                Validate();
            }
        }

        private string _Prefix;
        public string Prefix
        {
            get { return _Prefix; }
            set
            {
                _Prefix = value;
                RaisePropertyChanged(() => Prefix);
                Validate();
            }
        }

        /// <summary>
        /// Validate() re-runs all rules, not just this field's, so a rule that compares the SSN
        /// with the reason for having none sees both latest values.
        /// </summary>
        private string _SocialSecurityNumber;
        public string SocialSecurityNumber
        {
            get { return _SocialSecurityNumber; }
            set
            {
                _SocialSecurityNumber = value;
                RaisePropertyChanged(() => SocialSecurityNumber);
                Validate();
            }
        }

        private string _ReasonForNoSsnId;
        public string ReasonForNoSsnId
        {
            get { return _ReasonForNoSsnId; }
            set
            {
                _ReasonForNoSsnId = value;
                RaisePropertyChanged(() => ReasonForNoSsnId);
                Validate();
            }
        }

        private string _HealthRecordNumber;
        public string HealthRecordNumber
        {
            get { return _HealthRecordNumber; }
            set
            {
                _HealthRecordNumber = value;
                RaisePropertyChanged(() => HealthRecordNumber);
                Validate();
            }
        }

        /// <summary>
        /// Starts at today in the constructor; MinDateValue and MaxDateValue hold its allowed
        /// range.
        /// </summary>
        private DateTime _DateOfBirth;
        public DateTime DateOfBirth
        {
            get { return _DateOfBirth; }
            set
            {
                _DateOfBirth = value;
                RaisePropertyChanged(() => DateOfBirth);
                Validate();
            }
        }

        private string _GenderId;
        public string GenderId
        {
            get { return _GenderId; }
            set
            {
                _GenderId = value;
                RaisePropertyChanged(() => GenderId);
                Validate();
            }
        }

        private string _MaritalStatusId;
        public string MaritalStatusId
        {
            get { return _MaritalStatusId; }
            set
            {
                _MaritalStatusId = value;
                RaisePropertyChanged(() => MaritalStatusId);
                Validate();
            }
        }

        private string _EligibilityStatusId;
        public string EligibilityStatusId
        {
            get { return _EligibilityStatusId; }
            set
            {
                _EligibilityStatusId = value;
                RaisePropertyChanged(() => EligibilityStatusId);
                Validate();
            }
        }

        private string _BeneficiaryId;
        public string BeneficiaryId
        {
            get { return _BeneficiaryId; }
            set
            {
                _BeneficiaryId = value;
                RaisePropertyChanged(() => BeneficiaryId);
                Validate();
            }
        }

        /// <summary>
        /// Nullable, so it stays null until a value is chosen: unanswered is a third state beside
        /// true and false.
        /// </summary>
        private bool? _IsVeteran;
        public bool? IsVeteran
        {
            get { return _IsVeteran; }
            set
            {
                _IsVeteran = value;
                RaisePropertyChanged(() => IsVeteran);
                Validate();
            }
        }

        /// <summary>
        /// A whole Languages object rather than an id string; the language search fills
        /// LanguageSearchResults with candidates.
        /// </summary>
        private Languages _PrimaryLanguage;
        public Languages PrimaryLanguage
        {
            get { return _PrimaryLanguage; }
            set
            {
                _PrimaryLanguage = value;
                RaisePropertyChanged(() => PrimaryLanguage);
                Validate();
            }
        }

        private string _PlaceOfBirthCity;
        public string PlaceOfBirthCity
        {
            get { return _PlaceOfBirthCity; }
            set
            {
                _PlaceOfBirthCity = value;
                RaisePropertyChanged(() => PlaceOfBirthCity);
                Validate();
            }
        }

        private string _PlaceOfBirthStateId;
        public string PlaceOfBirthStateId
        {
            get { return _PlaceOfBirthStateId; }
            set
            {
                _PlaceOfBirthStateId = value;
                RaisePropertyChanged(() => PlaceOfBirthStateId);
                Validate();
            }
        }

        private string _StreetAddress;
        public string StreetAddress
        {
            get { return _StreetAddress; }
            set
            {
                _StreetAddress = value;
                RaisePropertyChanged(() => StreetAddress);
                Validate();
            }
        }

        private string _City;
        public string City
        {
            get { return _City; }
            set
            {
                _City = value;
                RaisePropertyChanged(() => City);
                Validate();
            }
        }

        private string _StateId;
        public string StateId
        {
            get { return _StateId; }
            set
            {
                _StateId = value;
                RaisePropertyChanged(() => StateId);
                Validate();
            }
        }

        private string _ZipCode;
        public string ZipCode
        {
            get { return _ZipCode; }
            set
            {
                _ZipCode = value;
                RaisePropertyChanged(() => ZipCode);
                Validate();
            }
        }

        private string _NonUsZipCode;
        public string NonUsZipCode
        {
            get { return _NonUsZipCode; }
            set
            {
                _NonUsZipCode = value;
                RaisePropertyChanged(() => NonUsZipCode);
                Validate();
            }
        }

        private string _ResidencePhone;
        public string ResidencePhone
        {
            get { return _ResidencePhone; }
            set
            {
                _ResidencePhone = value;
                RaisePropertyChanged(() => ResidencePhone);
                Validate();
            }
        }

        private string _WorkPhone;
        public string WorkPhone
        {
            get { return _WorkPhone; }
            set
            {
                _WorkPhone = value;
                RaisePropertyChanged(() => WorkPhone);
                Validate();
            }
        }

        private string _RxResidenceId;
        public string RxResidenceId
        {
            get { return _RxResidenceId; }
            set
            {
                _RxResidenceId = value;
                RaisePropertyChanged(() => RxResidenceId);
                Validate();
            }
        }

        /// <summary>
        /// A whole Community object, like PrimaryLanguage; candidates come from
        /// CommunitySearchResults.
        /// </summary>
        private Community _CurrentCommunity;
        public Community CurrentCommunity
        {
            get { return _CurrentCommunity; }
            set
            {
                _CurrentCommunity = value;
                RaisePropertyChanged(() => CurrentCommunity);
                Validate();
            }
        }

        /// <summary>
        /// Starts at today in the constructor, like DateOfBirth, and shares the same allowed range.
        /// </summary>
        private DateTime _PresentCommunityjoiningDate;
        public DateTime PresentCommunityjoiningDate
        {
            get { return _PresentCommunityjoiningDate; }
            set
            {
                _PresentCommunityjoiningDate = value;
                RaisePropertyChanged(() => PresentCommunityjoiningDate);
                Validate();
            }
        }

        private string _LocationOfHome;
        public string LocationOfHome
        {
            get { return _LocationOfHome; }
            set
            {
                _LocationOfHome = value;
                RaisePropertyChanged(() => LocationOfHome);
                Validate();
            }
        }

        /// <summary>
        /// A whole Tribe object; TribeList holds the search candidates.
        /// </summary>
        private Tribe _SelectedTribe;
        public Tribe SelectedTribe
        {
            get { return _SelectedTribe; }
            set
            {
                _SelectedTribe = value;
                RaisePropertyChanged(() => SelectedTribe);
                Validate();
            }
        }

        private string _IndianBloodQuantum;
        public string IndianBloodQuantum
        {
            get { return _IndianBloodQuantum; }
            set
            {
                _IndianBloodQuantum = value;
                RaisePropertyChanged(() => IndianBloodQuantum);
                Validate();
            }
        }

        private string _TribeQuantum;
        public string TribeQuantum
        {
            get { return _TribeQuantum; }
            set
            {
                _TribeQuantum = value;
                RaisePropertyChanged(() => TribeQuantum);
                Validate();
            }
        }

        private string _TribalEnrollmentNumber;
        public string TribalEnrollmentNumber
        {
            get { return _TribalEnrollmentNumber; }
            set
            {
                _TribalEnrollmentNumber = value;
                RaisePropertyChanged(() => TribalEnrollmentNumber);
                Validate();
            }
        }
    }
}
