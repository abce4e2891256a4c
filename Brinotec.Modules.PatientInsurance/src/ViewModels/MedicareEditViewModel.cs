/*
 * Backs the screen that edits a patient's Medicare coverage: the header fields, a list of
 * eligibility periods and a list of MSP short surveys. Initialize picks one of two load paths, an
 * existing record fetched by InsuranceId or a new one seeded from the insurer and the open patient
 * tile, and each combines the reference-data streams with the record stream before dirty tracking
 * starts. Eligibilities and surveys are edited in popups through the child view models
 * EligibilityViewModel and MspShortSurveyViewModel. Saving a popup maps its values back onto the
 * item and records the change in CrudManager. ExecuteDefaultCommand later turns those records into
 * one batch of add, change and remove messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using FluentDateTime;
using FluentValidation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.Validators;
using Brinotec.Modules.PatientProfile.Models;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MedicareEditViewModel : InsuranceViewModelBase
    {
        #region fields
        /// <summary>
        /// Backing fields for the header properties below. Each property setter stores the value,
        /// raises its change notification and then reruns Validate, so setting any one of them
        /// revalidates the whole screen.
        /// </summary>
        private string _MessageId;
        private string _MedicareId;
        private string _MedicareNumber;
        private Nullable<DateTime> _DateOfLastUpdate;
        private string _PrimaryCareProvider;
        private Nullable<bool> _MedicareCardCopyOnFile;
        private Nullable<DateTime> _DateMedicareCcWasObtained;
        private string _MedicareName;
        private Nullable<DateTime> _MedicareDateOfBirth;
        private Nullable<DateTime> _MgrSigObtained;
        /// <summary>
        /// This field is a non-nullable DateTime, unlike the other dates, so it holds
        /// DateTime.MinValue until a value is mapped or set.
        /// </summary>
        private DateTime _MedReleaseDate;
        private Nullable<long> _InsurerId;
        private string _SuffixId;
        private string _BeneficiaryId;
        private string _MbiNumber;
        #endregion

        #region properties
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
        public string MedicareId
        {
            get { return _MedicareId; }
            set
            {
                _MedicareId = value;
                RaisePropertyChanged(() => MedicareId);
                Validate();
            }
        }
        public string MedicareNumber
        {
            get { return _MedicareNumber; }
            set
            {
                _MedicareNumber = value;
                RaisePropertyChanged(() => MedicareNumber);
                Validate();
            }
        }
        public Nullable<DateTime> DateOfLastUpdate
        {
            get { return _DateOfLastUpdate; }
            set
            {
                _DateOfLastUpdate = value;
                RaisePropertyChanged(() => DateOfLastUpdate);
                Validate();
            }
        }
        public string PrimaryCareProvider
        {
            get { return _PrimaryCareProvider; }
            set
            {
                _PrimaryCareProvider = value;
                RaisePropertyChanged(() => PrimaryCareProvider);
                Validate();
            }
        }
        public Nullable<bool> MedicareCardCopyOnFile
        {
            get { return _MedicareCardCopyOnFile; }
            set
            {
                _MedicareCardCopyOnFile = value;
                RaisePropertyChanged(() => MedicareCardCopyOnFile);
                Validate();
            }
        }
        public Nullable<DateTime> DateMedicareCcWasObtained
        {
            get { return _DateMedicareCcWasObtained; }
            set
            {
                _DateMedicareCcWasObtained = value;
                RaisePropertyChanged(() => DateMedicareCcWasObtained);
                Validate();
            }
        }
        public string MedicareName
        {
            get { return _MedicareName; }
            set
            {
                _MedicareName = value;
                RaisePropertyChanged(() => MedicareName);
                Validate();
            }
        }
        public Nullable<DateTime> MedicareDateOfBirth
        {
            get { return _MedicareDateOfBirth; }
            set
            {
                _MedicareDateOfBirth = value;
                RaisePropertyChanged(() => MedicareDateOfBirth);
                Validate();
            }
        }
        public Nullable<DateTime> MgrSigObtained
        {
            get { return _MgrSigObtained; }
            set
            {
                _MgrSigObtained = value;
                RaisePropertyChanged(() => MgrSigObtained);
                Validate();
            }
        }
        public DateTime MedReleaseDate
        {
            get { return _MedReleaseDate; }
            set
            {
                _MedReleaseDate = value;
                RaisePropertyChanged(() => MedReleaseDate);
                Validate();
            }
        }
        public Nullable<long> InsurerId
        {
            get { return _InsurerId; }
            set
            {
                _InsurerId = value;
                RaisePropertyChanged(() => InsurerId);
                Validate();
            }
        }
        public string SuffixId
        {
            get { return _SuffixId; }
            set
            {
                _SuffixId = value;
                RaisePropertyChanged(() => SuffixId);
                Validate();
            }
        }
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
        public string MbiNumber
        {
            get { return _MbiNumber; }
            set
            {
                _MbiNumber = value;
                RaisePropertyChanged(() => MbiNumber);
                Validate();
            }
        }

        /// <summary>
        /// Filled only in ExecuteDefaultCommand in edit mode, where it is mapped from this view
        /// model and becomes the first message of the batch.
        /// </summary>
        public ChangeMedicareEligible ChangeMessage { get; set; }
        /// <summary>
        /// Rebuilt as a new list on every save, so messages from an earlier save attempt are never
        /// sent again.
        /// </summary>
        public List<IMessage> Messages { get; set; }

        /// <summary>
        /// Records added, updated and removed models, both MedicareEligibility and MspSurvey, while
        /// the screen is open. ExecuteDefaultCommand reads these records to build the messages, and
        /// the remove paths pass a match rule that decides which record an item corresponds to.
        /// </summary>
        protected ModelCrudManager<string> CrudManager;
        //MedicareEligible
        private bool isAddingNewEligibility;
        //Medicare Survey
        private List<ReferenceData> beneficiaryList;
        private List<ReferenceData> suffixList;
        private List<ReferenceData> genderList;
        private List<ReferenceData> mspSecondaryReasonList;
        private ObservableCollection<MspSurvey> mspSurveys;
        private ObservableCollection<MedicareEligibility> eligibilities;
        private bool showAddEligiblity;
        /// <summary>
        /// Creates the validator and both popup view models up front, so the popup paths can map
        /// into them without further setup. It then wires every command to its handler and puts the
        /// screen in its resting state, with no selection and no popup open.
        /// </summary>
        public MedicareEditViewModel()
        {
            CrudManager = new ModelCrudManager<string>();
            Validator = new MedicareEditViewModelValidator();
            EligibilityViewModel = new MedicareEligibilityViewModel();
            MspShortSurveyViewModel = new MspShortSurveyViewModel();

            PersonSearchResults = new ObservableCollection<Person>();
            MspSurveys = new ObservableCollection<MspSurvey>();

            GroupInsuranceSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnGroupInsuranceSearch);
            GroupInsuranceSearchResults = new ObservableCollection<EmployerGroupInsurance>();
            InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnInsurerSearch);
            InsurerSearchResults = new ObservableCollection<Insurer>();
            AddEligibilityCommand = new DelegateCommand<string>(OnAddEligibility);
            EditEligibilityCommand = new DelegateCommand<string>(OnEditEligibility);
            // Remove and inactivate take the clicked item as their parameter, and their
            // can-execute checks split items by Transient. Unsaved items can only be removed and
            // saved items can only be inactivated, so a given item never qualifies for both.
            RemoveEligibilityCommand = new DelegateCommand<MedicareEligibility>(OnRemoveEligibility, CanRemoveEligibility);
            SaveEligibilityCommand = new DelegateCommand(OnSaveEligibilityCommand);
            CancelEligibilityCommand = new DelegateCommand(OnCancelEligibilityCommand);
            InactivateEligibilityCommand = new DelegateCommand<MedicareEligibility>(OnInactivateEligibility, CanInactivateEligibility);
            InactivateCommand = new DelegateCommand(OnInactivate);
            AddMspSurveyCommand = new DelegateCommand(OnAddMspSurvey);
            EditMspSurveyCommand = new DelegateCommand<MspSurvey>(OnEditMspSurvey, CanEditMspSurvey);
            SaveMspSurveyCommand = new DelegateCommand(OnSaveMspSurvey);
            CancelMspSurveyCommand = new DelegateCommand(OnCancelMspSurvey);
            RemoveMspSurveyCommand = new DelegateCommand<MspSurvey>(OnRemoveMspSurvey, CanRemoveMspSurvey);
            PersonSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPersonSearch);
            OpenMspQuestionaireCommand = new DelegateCommand(ExecuteOpenMspQuestionaireCommand);

            PersonSelectedItemCommand = new DelegateCommand<Person>(OnPersonSelectedItemCommand);
            InsurerSelectedItemCommand = new DelegateCommand<Insurer>(OnInsurerSelectedItemCommand);

            // The eligibility bounds are fixed when the screen is built, from 1/1/1960 to
            // two years after that day.
            MinDate = new DateTime(1870, 12, 31);
            // TodayDate is read once here, so a screen left open past midnight keeps the date of
            // the day it was built.
            TodayDate = DateTime.Today;
            MinEligibilityDate = new DateTime(1960, 1, 1);
            MaxEligibilityDate = DateTime.Today.AddYears(2);
            // Going through the property also sets CanEditEligibility to false. The explicit
            // assignment to CanEditEligibility below repeats that state.
            SelectedEligibility = null;
            IsTakingMspShortSurvey = false;
            isAddingNewEligibility = false;
            ShowAddEligiblity = false;
            SetDefaultFocus = false;
            SetSecondaryFocus = false;
            IsAddingNewMspSurvey = false;
            CanEditEligibility = false;
        }

        /// <summary>
        /// base.Initialize runs before InsuranceId is read. IsBusy stays true until the completion
        /// handler of the chosen load path sets it back to false.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            // A null InsuranceId means a new Medicare record. Any non-null value, including an
            // empty string, takes the load path for an existing record.
            if (InsuranceId != null)
            {
                GetExistingInsurance();
            }
            else
            {
                GetNewInsuracneInformation();
            }
        }

        private void GetExistingInsurance()
        {
            // Stream for the saved Medicare record. It is combined with the four reference lists
            // below so the screen fills in only once all five have produced a value.
            var eligibleStream = DataQueryService.GetDataItem<MedicareEligible>("MedicareEligible", InsuranceId, true);

            // CombineLatest emits a list holding the latest value from each source, in argument
            // order, once every source has emitted. The indexes 0 to 4 in the handler depend on
            // this argument order.
            Observable.CombineLatest<object>(
                Ref.MedicareSuffix,
                Ref.MedicareBeneficiary,
                Ref.Sex,
                Ref.MedicareSecondaryReason,
                eligibleStream
                )
            .Subscribe(xlist =>
                           {
                               // Each "as" cast yields null instead of throwing if a stream
                               // delivers an unexpected type, so a mismatch leaves that list empty
                               // on screen.
                               SuffixList = xlist[0] as List<ReferenceData>;
                               BeneficiaryList = xlist[1] as List<ReferenceData>;
                               GenderList = xlist[2] as List<ReferenceData>;
                               MspSecondaryReasonList = xlist[3] as List<ReferenceData>;
                               MedicareEligible = xlist[4] as MedicareEligible;
                           },
            () =>
            {
                // The completion handler runs after the record has been mapped in. The patient
                // tile is looked up only here, and it is null when no tile is open for PatientId.
                PatientInformation = PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId) ? PatientWorkspaceService.OpenPatientTiles[PatientId] : null;

                if (PatientInformation != null)
                {
                    // A non-empty MBI on the patient tile replaces whatever MbiNumber the saved
                    // record mapped in. An empty or missing one leaves the saved value in place.
                    if(!string.IsNullOrEmpty(PatientInformation.MbiNumber))
                    {
                        MbiNumber = PatientInformation.MbiNumber;
                    }
                   
                }
                // Dirty tracking starts only after every loaded and copied value has been
                // assigned.
                BeginDirtyTracking();


                IsBusy = false;
                SetDefaultFocus = true;
            });
        }

        private void GetNewInsuracneInformation()
        {
            // For a new record the insurer comes from AddInsurerId. The final flag differs from
            // the one used when fetching an existing record.
            var insuranceStream = DataQueryService.GetDataItem<Insurer>("Insurer", AddInsurerId, false);

            Observable.CombineLatest<object>(
                Ref.MedicareSuffix,
                Ref.MedicareBeneficiary,
                Ref.Sex,
                Ref.MedicareSecondaryReason,
                insuranceStream
                )
            .Subscribe(xlist =>
            {
                SuffixList = xlist[0] as List<ReferenceData>;
                BeneficiaryList = xlist[1] as List<ReferenceData>;
                GenderList = xlist[2] as List<ReferenceData>;
                MspSecondaryReasonList = xlist[3] as List<ReferenceData>;
                Insurer = xlist[4] as Insurer;
                // The patient lookup happens in the value handler here, because the patient's name
                // and date of birth must be in place before the completion handler creates the
                // first eligibility.
                PatientInformation = PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId) ? PatientWorkspaceService.OpenPatientTiles[PatientId] : null;
                if (PatientInformation == null) return;
                // These two values become the defaults that OnAddEligibility copies into each new
                // eligibility.
                MedicareName = PatientInformation.ActualName;
                MedicareDateOfBirth = PatientInformation.DateOfBirth;
      
            },
            () =>
            {
                // A new record has no saved eligibilities. Eligibilities must be a non-null
                // collection before OnAddEligibility runs, because that method calls ToList on it.
                IsMedicareTransient = true;
                Eligibilities = new ObservableCollection<MedicareEligibility>();
                // Opens the add-eligibility popup immediately, so a new record starts with its
                // first eligibility being entered.
                OnAddEligibility("");
                if (PatientInformation != null)
                {
                    // GenderId is assigned after OnAddEligibility has mapped the blank eligibility
                    // into EligibilityViewModel, so that mapping cannot replace it. A patient with
                    // no Sex leaves GenderId null.
                    EligibilityViewModel.GenderId = PatientInformation.Sex == null ? null : PatientInformation.Sex.Id;
                    if(!string.IsNullOrEmpty(PatientInformation.MbiNumber))
                    {
                        MbiNumber = PatientInformation.MbiNumber;
                    }
                    


                }
                BeginDirtyTracking();

                IsBusy = false;
                SetDefaultFocus = true;
            });

        }


        /// <summary>
        /// Match rule passed to CrudManager.RemoveModel for eligibilities. Two eligibilities match
        /// when both start dates are set and fall on the same calendar day, and the time of day is
        /// ignored. For example, start times of 08:00 and 17:30 on the same day match, while the
        /// same time on two consecutive days does not.
        /// </summary>
        private static bool EligibilityRemoveCriteria(Model<string> added, Model<string> model)
        {
            var add = added as MedicareEligibility;
            var mod = model as MedicareEligibility;
            if (add == null || mod == null)
            {
                return false;
            }
            // The result is false whenever either start date is null, even if both are null. It is
            // also false when either argument is not a MedicareEligibility.
            if (add.StartDate != null)
            {
                if (mod.StartDate != null)
                {
                    return add.StartDate.Value.Date.Equals(mod.StartDate.Value.Date);
                }
            }
            return false;

        }



        #region Bindings

        #region Medicare Bindings

        public List<ReferenceData> BeneficiaryList
        {
            get { return beneficiaryList; }
            set
            {
                beneficiaryList = value;
                RaisePropertyChanged(() => BeneficiaryList);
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

        public List<ReferenceData> GenderList
        {
            get { return genderList; }
            set
            {
                genderList = value;
                RaisePropertyChanged(() => GenderList);
            }
        }

        public List<ReferenceData> MspSecondaryReasonList
        {
            get { return mspSecondaryReasonList; }
            set
            {
                mspSecondaryReasonList = value;
                RaisePropertyChanged(()=>MspSecondaryReasonList);
            }
        }

        public ObservableCollection<MspSurvey> MspSurveys
        {
            get { return mspSurveys; }
            set
            {
                mspSurveys = value;
                RaisePropertyChanged(() => MspSurveys);
            }
        }

        public ObservableCollection<MedicareEligibility> Eligibilities
        {
            get { return eligibilities; }
            set
            {
                eligibilities = value;
                RaisePropertyChanged(() => Eligibilities);
                Validate();
            }
        }

        /// <summary>
        /// Builds a new list on every read, with three fixed coverage types A, B and D. Each entry
        /// uses the same letter for its Id, Code and Name.
        /// </summary>
        public List<ReferenceData> CoverageTypeList
        {
            get
            {
                var result = new List<ReferenceData>
                                 {
                                     new ReferenceData {Id = "A", Code = "A", Name = "A"},
                                     new ReferenceData {Id = "B", Code = "B", Name = "B"},
                                     new ReferenceData {Id = "D", Code = "D", Name = "D"}
                                 };
                return result;
            }

        }
        #endregion
        #region Medicare Eligibility Commands
        public ICommand AddEligibilityCommand { get; set; }
        public ICommand EditEligibilityCommand { get; set; }
        public ICommand RemoveEligibilityCommand { get; set; }
        public ICommand SaveEligibilityCommand { get; set; }
        public ICommand CancelEligibilityCommand { get; set; }
        public ICommand InactivateCommand { get; set; }
        public ICommand InactivateEligibilityCommand { get; set; }


        /// <summary>
        /// Closes the eligibility popup without copying its values back. Values typed into
        /// EligibilityViewModel are simply left there and are overwritten by the next add or edit
        /// mapping.
        /// </summary>
        private void OnCancelEligibilityCommand()
        {
            // A cancelled add drops the blank eligibility it created, while a cancelled edit keeps
            // the item selected in the list.
            if (isAddingNewEligibility)
            {
                SelectedEligibility = null;
            }
            isAddingNewEligibility = false;
            ShowAddEligiblity = false;
            Validate();
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        /// <summary>
        /// Does nothing when the popup's values are invalid, so the popup stays open for
        /// correction.
        /// </summary>
        private void OnSaveEligibilityCommand()
        {
            if (EligibilityViewModel.IsViewModelValid())
            {
                // Copies the popup's values onto the selected item in place. Because of this, an
                // item that is already in the list is changed without the collection itself
                // reporting any change.
                Mapper.Map(EligibilityViewModel, SelectedEligibility);
                // Records the change in CrudManager unless this is an unsaved item that is already
                // recorded as added. This keeps a new item from being recorded twice when it is
                // edited again before the screen is saved.
                if (!SelectedEligibility.Transient || !CrudManager.AddedModels.Contains(SelectedEligibility))
                {
                    CrudManager.AddOrUpdateModel(SelectedEligibility);
                }
                // When adding, the item is appended to the end of the list.
                if (!Eligibilities.Contains(SelectedEligibility))
                {
                    
                    Eligibilities.Add(SelectedEligibility);

                    Validate();
                }
                else
                {
                    // When editing, the item is removed and reinserted at the same index, and then
                    // Eligibilities is replaced with a new collection. For example, an edited item
                    // at index 2 comes back at index 2, so the order is unchanged, but the setter
                    // raises a change notification and revalidates.
                    var swap = SelectedEligibility;
                    var indexOf = Eligibilities.IndexOf(SelectedEligibility);
                    Eligibilities.RemoveAt(indexOf);
                    Eligibilities.Insert(indexOf, swap);
                    var list = new ObservableCollection<MedicareEligibility>(Eligibilities);
                    Eligibilities = new ObservableCollection<MedicareEligibility>(list);

                    Validate();
                }
                SelectedEligibility = null;

                ShowAddEligiblity = false;
                isAddingNewEligibility = false;

                SetSecondaryFocus = false;
                SetDefaultFocus = true;

            }
        }

        /// <summary>
        /// Starts a new eligibility and opens the popup for it. The string parameter is not used,
        /// which is why the load path and ExecuteDefaultCommand can pass an empty string.
        /// </summary>
        private void OnAddEligibility(string obj)
        {
            var newEligibility = new MedicareEligibility();
            // A null ID marks the eligibility as not yet saved. The name and date of birth default
            // to the header values.
            newEligibility.ID = null;
            newEligibility.DateOfBirth = MedicareDateOfBirth;
            newEligibility.MedicareName = MedicareName;
            SelectedEligibility = newEligibility;
            if(EligibilityViewModel == null)
            {
                EligibilityViewModel = new MedicareEligibilityViewModel();
            }
            Mapper.Map(SelectedEligibility, EligibilityViewModel);
            // The popup receives a snapshot of the current eligibilities taken with ToList, so
            // later changes to the list do not reach an already open popup.
            EligibilityViewModel.MedicareEligibilities = Eligibilities.ToList();
            // The start date can be entered only when adding. OnEditEligibility turns this off.
            EligibilityViewModel.CanEditStartDate = true;


            ShowAddEligiblity = true;
            isAddingNewEligibility = true;
            Validate();

            SetDefaultFocus = false;
            SetSecondaryFocus = true;
        }

        /// <summary>
        /// Opens the popup for the selected eligibility. CanEditEligibility is true exactly when
        /// SelectedEligibility is non-null, so with nothing selected the method returns without
        /// doing anything.
        /// </summary>
        private void OnEditEligibility(string obj)
        {
            if (!CanEditEligibility)
            {
                return;
            }
            if (EligibilityViewModel == null)
            {
                EligibilityViewModel = new MedicareEligibilityViewModel();
            }
            Mapper.Map(SelectedEligibility, EligibilityViewModel);
            EligibilityViewModel.MedicareEligibilities = Eligibilities.ToList();
            // Unlike add, editing leaves the focus flags unchanged.
            EligibilityViewModel.CanEditStartDate = false;

            ShowAddEligiblity = true;
            isAddingNewEligibility = false;
            Validate();
        }

        private static bool CanRemoveEligibility(MedicareEligibility eligibility)
        {
            return eligibility != null && eligibility.Transient;
        }

        /// <summary>
        /// Asks for confirmation first and acts only on a Confirmed answer. The callback works on
        /// SelectedEligibility as it stands when the answer arrives.
        /// </summary>
        private void OnRemoveEligibility(MedicareEligibility eligibility)
        {
            ConfirmationRequest.Raise(
                new Confirmation { Title = "Confirm Remove", Content = "Are you sure you want to remove." },
                conf =>
                {
                    if (!conf.Confirmed) return;
                    // Un-records the item in CrudManager using the start-day match rule, then
                    // takes it out of the visible list.
                    CrudManager.RemoveModel(SelectedEligibility, EligibilityRemoveCriteria);
                    Eligibilities.Remove(SelectedEligibility);
                    isAddingNewEligibility = false;
                    Validate();

                    SetSecondaryFocus = false;
                    SetDefaultFocus = true;
                });
        }

        private static bool CanInactivateEligibility(MedicareEligibility eligibility)
        {
            return eligibility != null && !eligibility.Transient;
        }

        /// <summary>
        /// Inactivation keeps the eligibility but ends it on its own start date, which leaves a
        /// zero-length period. The item stays in the list and is sent as a change when the screen
        /// is saved.
        /// </summary>
        private void OnInactivateEligibility(MedicareEligibility eligibility)
        {
            ConfirmationRequest.Raise(
                new Confirmation { Title = "Confirm Inactivate", Content = "Are you sure you want to inactivate this eligibility?" },
                conf =>
                {
                    if (conf.Confirmed)
                    {
                        SelectedEligibility.EndDate = SelectedEligibility.StartDate;
                        // Records the update only once, even if the item is inactivated more than
                        // once.
                        if (!CrudManager.UpdatedModels.Contains(SelectedEligibility))
                        {
                            CrudManager.AddOrUpdateModel(SelectedEligibility);
                        }
                        // The same remove and reinsert refresh as in save, followed by a new
                        // collection so the setter notifies and revalidates.
                        var swap = SelectedEligibility;
                        var indexOf = Eligibilities.IndexOf(SelectedEligibility);
                        Eligibilities.RemoveAt(indexOf);
                        Eligibilities.Insert(indexOf, swap);
                        var list = new ObservableCollection<MedicareEligibility>(Eligibilities);
                        Eligibilities = list;


                        Validate();

                        isAddingNewEligibility = false;
                        SetSecondaryFocus = false;
                        SetDefaultFocus = true;
                    }
                });
        }

        /// <summary>
        /// Inactivates the whole Medicare record by ending every eligibility on its own start date.
        /// Each one is recorded as updated once, and the list is then replaced so that bindings
        /// refresh.
        /// </summary>
        private void OnInactivate()
        {
            ConfirmationRequest.Raise(new Confirmation
            {
                Title = "Inactivate Medicare Insurance",
                Content = "Are you sure you want to inactivate the medicare insurance?"
            }, conf =>
            {
                if (conf.Confirmed)
                {
                    var list = new ObservableCollection<MedicareEligibility>();
                    foreach (var eligibility in Eligibilities)
                    {
                        // Every eligibility is changed, including unsaved ones. An empty list only
                        // results in an empty collection being assigned.
                        eligibility.EndDate = eligibility.StartDate;
                        if (!CrudManager.UpdatedModels.Contains(eligibility))
                        {
                            CrudManager.AddOrUpdateModel(eligibility);
                        }
                        list.Add(eligibility);
                        Validate();
                    }
                    Eligibilities = list;
                }
            }
                );

        }

        #endregion
        #region Medicare Survey Commands
        public ICommand AddMspSurveyCommand { get; set; }
        public ICommand EditMspSurveyCommand { get; set; }
        public ICommand SaveMspSurveyCommand { get; set; }
        public ICommand CancelMspSurveyCommand { get; set; }
        public ICommand RemoveMspSurveyCommand { get; set; }
        public ICommand OpenMspQuestionaireCommand { get; set; }

        /// <summary>
        /// Opens the survey popup with a blank child view model. IsAddingNewMspSurvey tells
        /// OnSaveMspSurvey to create a new MspSurvey rather than write into a selected one.
        /// </summary>
        private void OnAddMspSurvey()
        {
            MspShortSurveyViewModel = new MspShortSurveyViewModel();
            SelectedMspSurvey = null;
            IsTakingMspShortSurvey = true;
            IsAddingNewMspSurvey = true;
            
        }

        /// <summary>
        /// Only surveys that have not yet been saved can be removed.
        /// </summary>
        private static bool CanRemoveMspSurvey(MspSurvey survey)
        {
            return survey != null && survey.Transient;
        }

        /// <summary>
        /// The add flag is cleared before the confirmation, so it is cleared even when the user
        /// declines.
        /// </summary>
        private void OnRemoveMspSurvey(MspSurvey survey)
        {

            IsAddingNewMspSurvey = false;
            ConfirmationRequest.Raise(new Confirmation { Title = "Medicare", Content = "Are you sure you want to remove the selected Msp Survey." },
                                      conf =>
                                          {
                                              if (!conf.Confirmed) return;
                                              // Match rule for surveys. Two surveys match only
                                              // when neither has an ID and both have equal
                                              // DateSurveyGiven and SignatureDate values. For
                                              // example, two unsaved surveys that were given and
                                              // signed on the same dates match, while any survey
                                              // with an ID never matches.
                                              CrudManager.RemoveModel(SelectedMspSurvey, (added, model) =>
                                                                                             {
                                                                                                 var add = added as MspSurvey;
                                                                                                 var modp = model as MspSurvey;
                                                                                                 if (add != null && modp != null)
                                                                                                 {

                                                                                                     if ((string.IsNullOrEmpty(add.ID) && string.IsNullOrEmpty(modp.ID)) &&
                                                                                                         add.DateSurveyGiven == modp.DateSurveyGiven &&
                                                                                                         add.SignatureDate == modp.SignatureDate)
                                                                                                     {
                                                                                                         return true;
                                                                                                     }

                                                                                                 }
                                                                                                 return false;
                                                                                             });
                                              MspSurveys.Remove(SelectedMspSurvey);
                                              SelectedMspSurvey = null;
                                          });


        }

        /// <summary>
        /// Drops any edits by replacing the child view model and closes the popup.
        /// </summary>
        private void OnCancelMspSurvey()
        {
            MspShortSurveyViewModel = new MspShortSurveyViewModel();
            SelectedMspSurvey = null;
            IsTakingMspShortSurvey = false;
            IsAddingNewMspSurvey = false;
        }

        /// <summary>
        /// Does nothing when the popup's values are invalid.
        /// </summary>
        private void OnSaveMspSurvey()
        {
            if (MspShortSurveyViewModel.IsViewModelValid())
            {
                // When adding, a new MspSurvey is created here. When editing, SelectedMspSurvey
                // has to already hold the item being edited, because OnEditMspSurvey does not set
                // it.
                if (IsAddingNewMspSurvey)
                {
                    SelectedMspSurvey = new MspSurvey();
                }
                Mapper.Map(MspShortSurveyViewModel, SelectedMspSurvey);
                // The survey is tied to the patient by a Patient object that carries only
                // PatientId.
                SelectedMspSurvey.Patient = new Patient {ID = PatientId};
                // The reason id is resolved against MspSecondaryReasonList and copied into a new
                // MedicareSecondaryReason. An id that is not found sets the reason to null, and an
                // empty id leaves whatever the mapping above produced.
                if (!string.IsNullOrEmpty(MspShortSurveyViewModel.MedicareSecondaryReasonId))
                {
                    var reason = MspSecondaryReasonList.FirstOrDefault(x => x.Id == MspShortSurveyViewModel.MedicareSecondaryReasonId);
                    SelectedMspSurvey.MedicareSecondaryReason = (reason != null)
                                                                    ? new MedicareSecondaryReason{Id = reason.Id, Code = reason.Code, Name = reason.Name}
                                                                    : null;
                }
                // Same rule as for eligibilities: an unsaved survey that is already recorded as
                // added is not recorded a second time.
                if (!SelectedMspSurvey.Transient || !CrudManager.AddedModels.Contains(SelectedMspSurvey))
                {
                    CrudManager.AddOrUpdateModel(SelectedMspSurvey);
                }
                if (!MspSurveys.Contains(SelectedMspSurvey))
                {
                    // New surveys are inserted at index 0, so the newest one appears first. An
                    // edited survey keeps its position.
                    MspSurveys.Insert(0, SelectedMspSurvey);
                    Validate();
                }
                else
                {
                    var swap = SelectedMspSurvey;
                    var indexOf = MspSurveys.IndexOf(SelectedMspSurvey);
                    MspSurveys.RemoveAt(indexOf);
                    MspSurveys.Insert(indexOf, swap);
                    var list = new ObservableCollection<MspSurvey>(MspSurveys);
                    MspSurveys = new ObservableCollection<MspSurvey>(list);

                    Validate();
                }
                // Replacing the child view model after a save means the next add starts from blank
                // values.
                MspShortSurveyViewModel = new MspShortSurveyViewModel();
                RaisePropertyChanged(() => MspSurveys);
                SelectedMspSurvey = null;
                IsTakingMspShortSurvey = false;
                IsAddingNewMspSurvey = false;
                SetSecondaryFocus = false;
                SetDefaultFocus = true;

            }
        }

        /// <summary>
        /// Any selected survey can be edited, whether or not it has been saved.
        /// </summary>
        private static bool CanEditMspSurvey(MspSurvey survey)
        {
            return survey != null;
        }

        /// <summary>
        /// Copies the clicked survey into the popup and opens it in edit mode. SelectedMspSurvey is
        /// left for the view's selection to supply.
        /// </summary>
        private void OnEditMspSurvey(MspSurvey survey)
        {
            Mapper.Map(survey, MspShortSurveyViewModel);
            IsTakingMspShortSurvey = true;
            IsAddingNewMspSurvey = false;
        }

        /// <summary>
        /// Opens the separate MSP questionnaire use case with PatientId as its only query
        /// parameter.
        /// </summary>
        private void ExecuteOpenMspQuestionaireCommand()
        {
            var query = new UriQuery {{"PatientId", PatientId}};
            WorkspaceService.OpenApplicationUseCase("MspQuestionaireView", query);
        }



        public bool ShowAddEligiblity
        {
            get { return showAddEligiblity; }
            set
            {
                showAddEligiblity = value;
                RaisePropertyChanged(()=>ShowAddEligiblity);
                // Both popup flags recompute IsDisplayingPopup from the two backing fields, so it
                // is true while either popup is open and false only when both are closed.
                IsDisplayingPopup = isTakingMspShortSurvey || showAddEligiblity;
            }
        }

        private bool isSelectedMspSurveyTransient;
        public bool IsSelectedMspSurveyTransient
        {
            get { return isSelectedMspSurveyTransient; }
            set
            {
                isSelectedMspSurveyTransient = value;
                RaisePropertyChanged(()=>IsSelectedMspSurveyTransient);
            }
        }


        private bool isSelectedEligibilityTransient;
        public bool IsSelectedEligibilityTransient
        {
            get { return isSelectedEligibilityTransient; }
            set
            {
                isSelectedEligibilityTransient = value;
                RaisePropertyChanged(()=>IsSelectedEligibilityTransient);
            }
        }
        private bool isMedicareTransient;
        public bool IsMedicareTransient
        {
            get { return isMedicareTransient; }
            set
            {
                isMedicareTransient = value;
                RaisePropertyChanged(() => IsMedicareTransient);
            }
        }

        private bool canEditEligibility;
        public bool CanEditEligibility
        {
            get { return canEditEligibility; }
            set
            {
                canEditEligibility = value;
                RaisePropertyChanged(()=>CanEditEligibility);
            }
        }
        private bool isAddingNewMspSurvey;
        public bool IsAddingNewMspSurvey
        {
            get { return isAddingNewMspSurvey; }
            set
            {
                isAddingNewMspSurvey = value;
                RaisePropertyChanged(() => IsAddingNewMspSurvey);
            }
        }

        private MedicareEligibility selectedEligibility;
        /// <summary>
        /// The setter keeps CanEditEligibility in step with whether anything is selected.
        /// </summary>
        public MedicareEligibility SelectedEligibility
        {
            get { return selectedEligibility; }
            set
            {
                selectedEligibility = value;
                CanEditEligibility = value != null;
                // IsSelectedEligibilityTransient is updated only for a non-null selection, so
                // clearing the selection keeps the last value.
                if (value != null)
                {
                    IsSelectedEligibilityTransient = value.Transient; 
                }
                RaisePropertyChanged(() => SelectedEligibility);
            }
        }

        private MedicareEligibilityViewModel eligibilityViewModel;
        public MedicareEligibilityViewModel EligibilityViewModel
        {
            get { return eligibilityViewModel; }
            set
            {
                eligibilityViewModel = value;
                RaisePropertyChanged(()=>EligibilityViewModel);
            }
        }
        #endregion

        #endregion

        #region Aggregate Root
        /// <summary>
        /// Write-only entry point for a loaded record. Mapper copies its matching fields onto this
        /// view model through the property setters, so each one revalidates, and then the insurer
        /// and a fresh eligibility collection are taken from it.
        /// </summary>
        public MedicareEligible MedicareEligible
        {
            set
            {
                // A null record is ignored, leaving the screen as it was.
                if (value == null) return;
                Mapper.Map(value, this);
                IsMedicareTransient = value.Transient;
                Insurer = value.Insurer;
                Eligibilities = new ObservableCollection<MedicareEligibility>();
                // The eligibilities are added one by one after the new collection has been
                // assigned. Because of that, the Validate call in the Eligibilities setter runs
                // while the collection is still empty.
                foreach (var eligibility in value.Eligibilities)
                {
                    Eligibilities.Add(eligibility);
                }
            }
        }
        private Insurer insurer;
        public Insurer Insurer
        {
            get { return insurer; }
            set
            {
                insurer = value;
                RaisePropertyChanged(()=>Insurer);
            }
        }
        #endregion
        #region MspShortSurveyViewModel
        private MspShortSurveyViewModel mspShortSurveyViewModel;

        public MspShortSurveyViewModel MspShortSurveyViewModel
        {
            get
            {
                return mspShortSurveyViewModel;
            }
            set
            {
                mspShortSurveyViewModel = value;
                RaisePropertyChanged(()=>MspShortSurveyViewModel);
            }
        }
        #endregion

        #region SelectedMspSurvey
        private MspSurvey selectedMspSurvey;
        public MspSurvey SelectedMspSurvey
        {
            get { return selectedMspSurvey; }
            set
            {
                selectedMspSurvey = value;
                // As with eligibilities, clearing the selection leaves
                // IsSelectedMspSurveyTransient unchanged.
                if (value != null)
                {
                    IsSelectedMspSurveyTransient = value.Transient;
                }
                RaisePropertyChanged(() => SelectedMspSurvey);
            }
        }
        #endregion

        private bool isTakingMspShortSurvey;
        public bool IsTakingMspShortSurvey
        {
            get { return isTakingMspShortSurvey; }
            set
            {
                isTakingMspShortSurvey = value;
                RaisePropertyChanged(() => IsTakingMspShortSurvey);
                // Uses the same rule as ShowAddEligiblity, so either setter leaves
                // IsDisplayingPopup correct.
                IsDisplayingPopup = isTakingMspShortSurvey || showAddEligiblity;
            }
        }
        private bool isDisplayingPopup;
        public bool IsDisplayingPopup
        {
            get { return isDisplayingPopup; }
            set
            {
                isDisplayingPopup = value;
                RaisePropertyChanged(()=>IsDisplayingPopup);
            }
        }



        /// <summary>
        /// TodayDate and the eligibility bounds are set once in the constructor.
        /// </summary>
        public DateTime TodayDate { get; set; }
        public DateTime MinEligibilityDate { get; set; }
        public DateTime MaxEligibilityDate { get; set; }
        public DateTime MinDate { get; set; }
        #region Insurer SearchResuls
        public ICommand GroupInsuranceSearchCommand { get; set; }
        private ObservableCollection<EmployerGroupInsurance> groupInsuranceSearchResults;
        public ObservableCollection<EmployerGroupInsurance> GroupInsuranceSearchResults
        {
            get { return groupInsuranceSearchResults; }
            set
            {
                groupInsuranceSearchResults = value;
                RaisePropertyChanged(() => GroupInsuranceSearchResults);
            }
        }
        #endregion
        #region InsurerSearchResults
        public ICommand InsurerSearchCommand { get; set; }
        private ObservableCollection<Insurer> insurerSearchResults;
        public ObservableCollection<Insurer> InsurerSearchResults
        {
            get { return insurerSearchResults; }
            set
            {
                insurerSearchResults = value;
                RaisePropertyChanged(() => InsurerSearchResults);
            }
        }
        #endregion

        #region Completed By Person Search Results
        private Person completedBy;
        public ICommand PersonSelectedItemCommand { get; set; }
        public Person CompletedBy
        {
            get { return completedBy; }
            set
            {
                completedBy = value;
                RaisePropertyChanged(()=>CompletedBy);
            }
        }

        /// <summary>
        /// A selection whose Id is null clears CompletedBy. Any other selection leaves CompletedBy
        /// unchanged here.
        /// </summary>
        private void OnPersonSelectedItemCommand(Person item)
        {
            if(item.Id == null)
            {
                CompletedBy = null;
            }
            
        }
        #endregion


        public ICommand PersonSearchCommand { get; set; }
        private ObservableCollection<Person> personSearchResults;
        public ObservableCollection<Person> PersonSearchResults
        {
            get { return personSearchResults; }
            set
            {
                personSearchResults = value;
                RaisePropertyChanged(() => PersonSearchResults);
            }
        }

        #region Insurer SelectedItemCommand
        public ICommand InsurerSelectedItemCommand { get; set; }
        
        private void OnInsurerSelectedItemCommand(Insurer item)
        {
            var managerId = item.ID;
        }
        #endregion

        public override string ToString()
        {
            return "Medicare Eligible";
        }
        /// <summary>
        /// Saves the screen. The guards run in order: nothing to send closes the workspace, then
        /// invalid values, an open popup or an empty eligibility list each stop the save. Otherwise
        /// it builds one ordered batch of messages and sends it in a single call.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {

            // With no edits, the screen closes without sending anything. KeepAlive is cleared
            // before the workspace is reset.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }
            if (!Validate())
            {
                return;
            }
            // A save is refused while the eligibility popup or the survey popup is open, so
            // unsaved popup values are never half-applied.
            if (IsTakingMspShortSurvey || ShowAddEligiblity)
            {
                return;
            }
            // A record needs at least one eligibility. With none, the save opens the
            // add-eligibility popup instead.
            if (Eligibilities.Count < 1)
            {
                OnAddEligibility("");
                return;
            }

            // In edit mode the batch is ordered as the header change, then eligibility changes,
            // adds and removes, then survey adds and changes. A new record sends a single add
            // message that carries its eligibilities, followed by the survey messages.
            Messages = new List<IMessage>();
            if (!String.IsNullOrEmpty(InsuranceId))  //not null, is Edit Mode
            {
                ChangeMessage = new ChangeMedicareEligible();
                Mapper.Map(this, ChangeMessage);
                // Insurer must be set here, because its ID is read directly.
                ChangeMessage.InsurerId = Insurer.ID;
                ChangeMessage.MedicareId = InsuranceId;
                Messages.Add(ChangeMessage);
                // Each recorded eligibility change becomes its own message, tied to the record
                // through ParentId and to the eligibility through EligibilityId.
                foreach (var model in CrudManager.UpdatedModels.Where(x => x is MedicareEligibility))
                {
                    var msg = new ChangeMedicareEligibility();
                    Mapper.Map(model as MedicareEligibility, msg);
                    msg.EligibilityId = model.ID;
                    msg.ParentId = InsuranceId;
                    Messages.Add(msg);
                }
                foreach (var model in CrudManager.AddedModels.Where(x => x is MedicareEligibility))
                {
                    var msg = new AddMedicareEligibility();
                    Mapper.Map(model as MedicareEligibility, msg);
                    msg.ParentId = InsuranceId;
                    Messages.Add(msg);
                }
                // A remove message carries only the two ids, with no mapped fields.
                foreach (var model in CrudManager.RemovedModels.Where(x => x is MedicareEligibility))
                {
                    var msg = new RemoveMedicareEligibility();
                    msg.EligibilityId = model.ID;
                    msg.ParentId = InsuranceId;
                    Messages.Add(msg);
                }
            }
            else
            {
                // For a new record the eligibilities travel inside the add message, and no
                // ParentId is set on them.
                var addMedicareEligible = new AddMedicareEligible();
                Mapper.Map(this, addMedicareEligible);
                var eligs = new List<AddMedicareEligibility>();
                foreach (var model in CrudManager.AddedModels.Where(x => x is MedicareEligibility))
                {
                    var eligibility = model as MedicareEligibility;
                    var msg = new AddMedicareEligibility();
                    Mapper.Map(eligibility, msg);
                    eligs.Add(msg);
                }
                addMedicareEligible.Eligibilities = eligs;
                Messages.Add(addMedicareEligible);
            }

            // Survey messages are built the same way in both modes, after the Medicare messages.
            foreach (var model in CrudManager.AddedModels.Where(x => x is MspSurvey))
            {

                var msg = new AddMspSurvey();
                var medicareSurvey = model as MspSurvey;
                if (medicareSurvey == null)
                {
                    return;
                }
                Mapper.Map(medicareSurvey, msg);
                Messages.Add(msg);
            }
            foreach (var model in CrudManager.UpdatedModels.Where(x => x is MspSurvey))
            {
                // Updated surveys that are still unsaved are sent as adds, and saved ones are sent
                // as changes.
                if (!model.Transient)
                {
                    var msg = new ChangeMspSurvey();
                    var medicareSurvey = model as MspSurvey;
                    if (medicareSurvey != null)
                    {
                        Mapper.Map(medicareSurvey, msg);
                        Messages.Add(msg);
                    }
                }
                else
                {
                    var msg = new AddMspSurvey();
                    var medicareSurvey = model as MspSurvey;
                    if (medicareSurvey != null)
                    {
                        Mapper.Map(medicareSurvey, msg);
                        Messages.Add(msg);
                    }
                }
            }

            // All messages go out in one Execute call. Only the first response decides between
            // success and error.
            MessageService.Execute(Messages.ToArray())
                    .Subscribe(res =>
                                   {
                                       // On success the Medicare, MSP and profile change events
                                       // are published for the patient, and the workspace is then
                                       // closed.
                                       if (res[0].ResponseType == ResponseType.Success)
                                       {
                                           EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId,
                                                                                                             AlternateResourceData.Medicare));
                                           EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId,
                                                                                                             AlternateResourceData.MSP));
                                           EventAggregator.Publish(new PatientProfileChangedEvent(PatientId,
                                                                                                  ProfileData.Profile));
                                           KeepAlive = false;
                                           PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                                       }
                                       else
                                       {
                                           // The response code is used as a key into the error
                                           // string resources to build the notification text.
                                           var respCode = res[0].ResponseCode;
                                           RaiseErrorNotification("Medicare",
                                               PatientInsuranceErrorStrings.ResourceManager.GetString(respCode));
                                       }
                                       // The completion observer is notified on both success and
                                       // error.
                                       DefaultCommandCompletedObserver.OnCompleted();
                                   });

        }

        /// <summary>
        /// Adds site-configured required-field rules. Only entries whose SiteRequiredFileName
        /// equals exactly "MEDICARE ELIGIBLE" are used, with a case-sensitive comparison. The cast
        /// relies on Validator still being the MedicareEditViewModelValidator assigned in the
        /// constructor.
        /// </summary>
        protected override void AddSiteValidationRules()
        {
            var reqFiles =
                MandatoryFields.Where(
                    file => file.SiteRequiredFileName.Equals("MEDICARE ELIGIBLE"));
            var validator = (MedicareEditViewModelValidator)Validator;
            validator.AddRequiredRules(reqFiles);
        }

        /// <summary>
        /// Cancel is ignored while either popup is open. The popups have their own cancel commands.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if (IsTakingMspShortSurvey || ShowAddEligiblity)
            {
                return;
            }
            base.ExecuteCancelCommand();
        }
        #endregion

        /// <summary>
        /// Group plans whose name or number contain the text (EmployerGroupInsurance/Search).
        /// </summary>
        private void OnGroupInsuranceSearch(AutoCompleteSearchCommandArgs args)
        {
            // Each search passes the data query stream, the args and its target collection to
            // SearchResults.Fill.
            SearchResults.Fill(DataQueryService.GetDataItems<EmployerGroupInsurance>("EmployerGroupInsurance", "Search", SearchResults.Text(args)), args, GroupInsuranceSearchResults);
        }

        /// <summary>
        /// Insurers whose name, long name, tax id or control number match the text (Insurer/Search).
        /// </summary>
        private void OnInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }

        /// <summary>
        /// The people who may have completed the survey (PersonSearch/Search).
        /// </summary>
        private void OnPersonSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, PersonSearchResults);
        }
    }
}
