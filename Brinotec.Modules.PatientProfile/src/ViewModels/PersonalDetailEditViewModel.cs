/*
 * Backs the screen for editing a patient's personal details. Initialize requests the patient's
 * demographics, the division's registration parameters, the eligibility modifiers and a set of
 * reference lists, and joins them with CombineLatest. Each combined value fills the list
 * properties, maps the demographics into the record properties through the Demographics setter,
 * and adds required-field rules. When the stream completes, dirty tracking starts and focus is
 * chosen. Race and ethnicity are edited as row collections whose add, remove and selection-change
 * commands share one EntityError for conflict and repeat messages. ExecuteDefaultCommand resets
 * the workspace when nothing changed; otherwise it validates, builds a ChangePatientPersonalDetail
 * message, sends it and reports the result.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using AutoMapper;
    using FluentDateTime;
    using FluentValidation;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientProfile.Messages;
    using Brinotec.Modules.PatientProfile.Models;
    using Brinotec.Modules.PatientProfile.Resources;
    using Brinotec.Modules.PatientProfile.Validators;
    using Telerik.Windows.Controls;
    using System.Windows;
    using System.Reactive.Linq;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed partial class PersonalDetailEditViewModel : PatientWorkspaceEditViewModel
    {
        #region Private instance variables and record field properties
        /// <summary>
        /// Row commands for the race editor. Each receives the RaceInformation row it acts on.
        /// </summary>
        public ICommand AddRaceCommand { get; set; }
        public ICommand RemoveRaceCommand { get; set; }
        public ICommand RaceSelectionChangedCommand { get; set; }

        /// <summary>
        /// Row commands for the ethnicity editor, mirroring the race commands. The gender command
        /// asks for confirmation when the birth sex becomes "U".
        /// </summary>
        public ICommand AddEthnicityCommand { get; set; }
        public ICommand RemoveEthnicityCommand { get; set; }
        public ICommand EthnicitySelectionChangedCommand { get; set; }
        public ICommand GenderSelectionChangedCommand { get; set; }

        private List<ReferenceData> stateList;
        private List<ReferenceData> sexList;
        private List<ReferenceData> employmentStatusList;
        private List<ReferenceData> maritalStatusList;
        private List<ReferenceData> raceList;
        /// <summary>
        /// One entry per race row shown on screen. The constructor creates it empty and the
        /// Demographics setter appends the patient's rows, or one blank row.
        /// </summary>
        private ObservableCollection<RaceInformation> selectedRaceList;
        private List<ReferenceData> ethnicityList;
        private ObservableCollection<EthnicityInformation> selectedEthnicityList;
        private List<ReferenceData> religionList;
        private List<ReferenceData> reasonForNoSsnList;
        private List<ReferenceData> patientEligibilityList;
        private List<ReferenceData> collectionMethodList;
        private List<ReferenceData> beneficiaryList;
        private List<EligibilityModifiers> eligibilityModifierList;
        /// <summary>
        /// Subset of EligibilityModifierList whose Code matches the selected eligibility status. It
        /// is rebuilt in the SelectedEligibilityStatus setter.
        /// </summary>
        private List<EligibilityModifiers> filterdEligibilityModifierList;
        private List<ReferenceData> ssnVerificationStatusList;
        private ObservableCollection<EligibilityModifiers> selectedEligibilityModifierList;
        private ObservableCollection<Employer> employerSearchResults;

        private Employer patientEmployer;
        private ReferenceData selectedEligibilityStatus;
        private bool canEditSocialSecurityNumber;
        private string printableSsn;
        /// <summary>
        /// Set by the selection-change commands. ExecuteDefaultCommand treats either flag as a
        /// pending change even when IsDirty is false.
        /// </summary>
        public bool IsRaceInfoChanged { get; set; }
        public bool IsEthnicityInfoChanged { get; set; }
        /// <summary>
        /// True while a race or ethnicity conflict message is held in the shared EntityError. The
        /// remove commands only try to clear the message when the matching flag is set.
        /// </summary>
        private bool displayRaceError;
        private bool displayEthnicityError;
        private bool isEthnicityRequired;
        private bool isRaceRequired;

        /// <summary>
        /// Backing fields for the record field properties at the end of the class. Their setters
        /// raise PropertyChanged and, for all but the two lists, call Validate.
        /// </summary>
        private string _MessageId;
        private string _ReasonForNoSsnId;
        private string _SexId;
        private string _MaritalStatusId;
        private string _BirthCity;
        private string _BirthStateId;
        private string _ReligiousPreferenceId;
        private string _BeneficiaryId;
        private string _EligibilityStatusId;
        private string _EthnicityInformationId;
        private string _EthnicityMethodOfCollectionId;
        private string _EmployerId;
        private string _EmploymentStatusId;
        private string _SsnVerificationStatusId;
        private List<string> _EligibilityModifierReason;
        private List<string> _RaceInformation;

        #endregion

        public PersonalDetailEditViewModel()
        {
            // Validator is assigned first because later setters call Validate. The collections are
            // created here so that the commands and the Demographics setter always find non-null
            // lists.
            Validator = new PersonalDetailEditViewModelValidator();
            SelectedEligibilityModifierList = new ObservableCollection<EligibilityModifiers>();
            EmployerSearchResults = new ObservableCollection<Employer>();
            EmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnEmployerSearch);
            // The birth date picker is bounded from this fixed earliest date up to today.
            // DateTime.Parse reads the string using the invariant culture.
            MinDateValue = DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture);
            // Captured once at construction, so a screen left open past midnight keeps the earlier
            // day as its upper bound.
            MaxDateValue = DateTime.Today;
            IsRaceInfoChanged = false;

            AddRaceCommand = new DelegateCommand<RaceInformation>(ExecuteAddRaceCommand, CanExecuteAddRaceCommand);
            RemoveRaceCommand = new DelegateCommand<RaceInformation>(ExecuteRemoveRaceCommand, CanExecuteRemoveRaceCommand);
            RaceSelectionChangedCommand = new DelegateCommand<SelectionChangedEventArgs>(ExecuteRaceSelectionChangedCommand);

            AddEthnicityCommand = new DelegateCommand<EthnicityInformation>(ExecuteAddEthnicityCommand, CanExecuteAddEthnicityCommand);
            RemoveEthnicityCommand = new DelegateCommand<EthnicityInformation>(ExecuteRemoveEthnicityCommand, CanExecuteRemoveEthnicityCommand);
            EthnicitySelectionChangedCommand = new DelegateCommand<SelectionChangedEventArgs>(ExecuteEthnicitySelectionChangedCommand);
            GenderSelectionChangedCommand = new DelegateCommand<SelectionChangedEventArgs>(ExecuteGenderSelectionChangedCommand);

            SelectedRaceList = new ObservableCollection<RaceInformation>();
            SelectedEthnicityList = new ObservableCollection<EthnicityInformation>();

            IsRaceRequired = false;
            IsEthnicityRequired = false;

            IsEthnicityInfoChanged = false;
        }

        #region Add/Remove Command

        /// <summary>
        /// IndexOf returns the row's position, so with three rows only index 2 passes. A row not in
        /// the list gives -1, which matches only when the list is empty (Count - 1 = -1).
        /// </summary>
        private bool CanExecuteAddRaceCommand(RaceInformation raceInformation)
        {
            // An "Add" should only be allowed if the item is the last item in the list.
            if ((SelectedRaceList.IndexOf(raceInformation) == SelectedRaceList.Count - 1))
            {
                return true;
            }

            return false;
        }

        private void ExecuteAddRaceCommand(RaceInformation raceInformation)
        {
            // The parameter is ignored; a new blank row is always appended at the end with
            // collection method "1".
            SelectedRaceList.Add(new RaceInformation() { CollectionMethodId = "1" });
        }

        private bool CanExecuteRemoveRaceCommand(RaceInformation raceInformation)
        {
            // Requires more than one row, so the last remaining row can never be removed.
            return raceInformation != null && SelectedRaceList.Count > 1;
        }

        private void ExecuteRemoveRaceCommand(RaceInformation raceInformation)
        {
            SelectedRaceList.Remove(raceInformation);

            // Removing a row is recorded as an edit here so that ExecuteDefaultCommand does not
            // skip the save.
            if (!IsDirty)
            {
                this.IsDirty = true;
            }

            if (this.DisplayRaceError)
            {
                // When the conflict error is showing, it is cleared only if no unknown or declined
                // race remains, or only one row is left, and no race is repeated. The codes are the
                // ones the existing inline comment labels Un or Dec.
                var removedOtherRace = RaceList.Join(SelectedRaceList, raceList => raceList.Id, selected => selected.RaceId, (raceList, selected) => raceList).Count(y => y.Code == "0000-0" || y.Code == "9999-4"); // Check selected list to see if Un or Dec is there

                // Example: rows [unknown, White] with the error shown; removing White leaves one
                // row, so the error clears. Rows [A, A, B] minus B still hold A twice, so it
                // stays.
                if ((removedOtherRace <= 0 || SelectedRaceList.Count <= 1) && !SelectedRaceList.Where(x => !string.IsNullOrEmpty(x.RaceId)).GroupBy(x => x.RaceId).Any(g => g.Count() > 1))
                {
                    this.DisplayRaceError = false;
                    // EntityError is shared with the ethnicity commands, so clearing it here also
                    // removes any ethnicity message it held.
                    EntityError = null;
                }
            }

            // Runs whether or not the error was cleared, so validation reflects the shorter list.
            Validate();
        }

        private void ExecuteRaceSelectionChangedCommand(SelectionChangedEventArgs args)
        {
            // A selection that only removes items, such as clearing a box, adds nothing and leaves
            // the error state and change flag as they were.
            if (args.AddedItems.Count <= 0)
            {
                return;
            }

            // Only the first added item is checked, and only to confirm it is ReferenceData. The
            // rule checks below read SelectedRaceList, not this item.
            var newRace = args.AddedItems[0] as ReferenceData;

            if (newRace == null)
            {
                return;
            }

            // Raw the flag that is race info is changed.
            IsRaceInfoChanged = true;

            // We need to check if we are selecting unknwon or declined to answer 
            var unkOrDeclined = RaceList.Join(SelectedRaceList, raceList => raceList.Id, selected => selected.RaceId, (raceList, selected) => raceList).Count(y => y.Code == "0000-0" || y.Code == "9999-4"); // Check selected list to see if Un or Dec is there

            // Count includes blank rows. Example: rows [Declined, blank] give one match and Count
            // 2, so the error shows. A single row holding Unknown gives Count 1 and moves on to
            // the repeat check.
            if (unkOrDeclined > 0 && SelectedRaceList.Count > 1)
            {
                DisplayRaceError = true;
                EntityError = "If race is unknown or declined to answer, no other race can be selected.";
                Validate();
                // Returns before the repeat check, so the unknown-or-declined message takes
                // precedence over a repeat message.
                return;
            }

            // The newly picked item is already counted in SelectedRaceList. The whole list is
            // checked, so any race held by more than one row is a repeat.
            var duplicateRace = SelectedRaceList.Where(x => !string.IsNullOrEmpty(x.RaceId)).GroupBy(x => x.RaceId).Select(g => g.Count()).DefaultIfEmpty(0).Max();
            // Example: RaceIds "3", "3", "5" form groups of 2 and 1, so the maximum is 2 and the
            // error shows. With no filled rows, DefaultIfEmpty yields 0.
            if (duplicateRace > 1)
            {
                this.DisplayRaceError = true;
                this.EntityError = "You cannot have the same race listed more than once.";
            }
            else
            {
                // With no conflict left, both the flag and the shared EntityError are reset, even
                // if that message came from the ethnicity editor.
                this.DisplayRaceError = false;
                this.EntityError = null;
            }
            Validate();
        }

        /// <summary>
        /// Same rule as for race: only the last row, or any argument when the list is empty, can
        /// add a row.
        /// </summary>
        private bool CanExecuteAddEthnicityCommand(EthnicityInformation ethnicityInformation)
        {
            // An "Add" should only be allowed if the item is the last item in the list.
            if ((SelectedEthnicityList.IndexOf(ethnicityInformation) == SelectedEthnicityList.Count - 1))
            {
                return true;
            }

            return false;
        }

        private void ExecuteAddEthnicityCommand(EthnicityInformation ethnicityInformation)
        {
            // Always appends a blank row with collection method "1"; the argument is not used.
            SelectedEthnicityList.Add(new EthnicityInformation() { CollectionMethodId = "1" });
        }

        private bool CanExecuteRemoveEthnicityCommand(EthnicityInformation ethnicityInformation)
        {
            // At least one ethnicity row always remains.
            return ethnicityInformation != null && SelectedEthnicityList.Count > 1;
        }

        private void ExecuteRemoveEthnicityCommand(EthnicityInformation ethnicityInformation)
        {
            SelectedEthnicityList.Remove(ethnicityInformation);

            // Marks the removal as an edit so ExecuteDefaultCommand saves it.
            if (!IsDirty)
            {
                this.IsDirty = true;
            }

            if (this.DisplayEthnicityError)
            {
                // Ethnicity treats "D" as a third unknown or declined code, on top of the two race
                // codes. As for race, the error stays while an ethnicity is repeated.
                var removedOtherEthinicity = EthnicityList.Join(SelectedEthnicityList, ethinicityList => ethinicityList.Id, selected => selected.EthnicityId, (ethinicityList, selected) => ethinicityList).Count(y => y.Code == "D" || y.Code == "0000-0" || y.Code == "9999-4"); // Check selected list to see if Un or Dec is there

                // Clears the error when no unknown-like ethnicity remains or only one row is left,
                // and no EthnicityId repeats. As with race, EntityError is shared.
                if ((removedOtherEthinicity <= 0 || SelectedEthnicityList.Count <= 1) && !SelectedEthnicityList.Where(x => !string.IsNullOrEmpty(x.EthnicityId)).GroupBy(x => x.EthnicityId).Any(g => g.Count() > 1))
                {
                    this.DisplayEthnicityError = false;
                    EntityError = null;
                }
            }

            // Revalidates after every removal.
            Validate();
        }

        private void ExecuteEthnicitySelectionChangedCommand(SelectionChangedEventArgs args)
        {
            // Deselection-only events add nothing and are ignored, leaving IsEthnicityInfoChanged
            // unchanged.
            if (args.AddedItems.Count <= 0)
            {
                return;
            }

            var newEthnicity = args.AddedItems[0] as ReferenceData;

            if (newEthnicity == null)
            {
                return;
            }

            // Any real pick counts as a change for ExecuteDefaultCommand, even if the same value
            // is chosen again.
            IsEthnicityInfoChanged = true;

            // we need to check if we are selecting unknwon or declined to answer 
            var unkOrDeclined = EthnicityList.Join(SelectedEthnicityList, ethinicityList => ethinicityList.Id, selected => selected.EthnicityId, (ethinicityList, selected) => ethinicityList).Count(y => y.Code == "D" || y.Code == "0000-0" || y.Code == "9999-4"); // Check selected list to see if Un or Dec is there

            // Example: rows [code "D", Hispanic] give one match and Count 2, so the error shows
            // and the repeat check is skipped.
            if (unkOrDeclined > 0 && SelectedEthnicityList.Count > 1)
            {
                DisplayEthnicityError = true;
                EntityError = "If  ethnicity is unknown or declined to answer, no other ethnicity can be selected.";
                Validate();
                return;
            }

            // The new pick is already in the list. The whole list is checked, so any ethnicity
            // held by more than one row is a repeat.
            var duplicateEthnicity = SelectedEthnicityList.Where(x => !string.IsNullOrEmpty(x.EthnicityId)).GroupBy(x => x.EthnicityId).Select(g => g.Count()).DefaultIfEmpty(0).Max();
            // Ids "2", "2" give a maximum group size of 2 and raise the repeat message. An empty
            // list gives 0.
            if (duplicateEthnicity > 1)
            {
                DisplayEthnicityError = true;
                EntityError = "You cannot have the same ethnicity listed more than once.";
            }
            else
            {
                // Clears the flag and the shared EntityError when no conflict remains.
                DisplayEthnicityError = false;
                EntityError = null;
            }
            Validate();
        }

        private void ExecuteGenderSelectionChangedCommand(SelectionChangedEventArgs args)
        {
            // Reads SexId instead of the event args, so it depends on the binding having updated
            // SexId before the command runs.
            if (!string.IsNullOrEmpty(SexId) && SexId.Equals("U"))
            {
                Confirmation d = new Confirmation() { Title = "Birth Sex Marked Unknown", Content = "You are attempting to change the Patient BIRTH SEX to 'UNKNOWN'. Please Confirm this is correct." };
                // The callback runs when the dialog closes. Cancelling sets SexId to null, which
                // through its setter raises PropertyChanged and revalidates; confirming keeps "U".
                ConfirmationRequest.Raise(d, c =>
                {
                    if (!c.Confirmed)
                    {
                        SexId = null;
                    }
                });
            }
        }
        #endregion

        #region IPatientProfileEditViewModel Members

        /// <summary>
        /// List of status from Repository Reference service.
        /// </summary>
        public List<ReferenceData> StateList
        {
            get
            {
                return this.stateList;
            }
            set
            {
                this.stateList = value;
                this.RaisePropertyChanged(() => StateList);
            }
        }

        /// <summary>
        /// List of sex from Repository Reference service.
        /// </summary>
        public List<ReferenceData> SexList
        {
            get
            {
                return this.sexList;
            }
            set
            {
                this.sexList = value;
                this.RaisePropertyChanged(() => SexList);
            }
        }

        /// <summary>
        /// List of employment status from Repository Reference service.
        /// </summary>
        public List<ReferenceData> EmploymentStatusList
        {
            get
            {
                return this.employmentStatusList;
            }
            set
            {
                this.employmentStatusList = value;
                this.RaisePropertyChanged(() => EmploymentStatusList);
            }
        }

        /// <summary>
        /// List of marital status from Repository Reference service.
        /// </summary>
        public List<ReferenceData> MaritalStatusList
        {
            get
            {
                return this.maritalStatusList;
            }
            set
            {
                this.maritalStatusList = value;
                this.RaisePropertyChanged(() => MaritalStatusList);
            }
        }

        /// <summary>
        /// List of race from Repository Reference service.
        /// </summary>
        public List<ReferenceData> RaceList
        {
            get
            {
                return this.raceList;
            }
            set
            {
                this.raceList = value;
                this.RaisePropertyChanged(() => RaceList);
            }
        }

        /// <summary>
        /// Replacing the collection raises a property change. The Demographics setter instead
        /// appends to the existing instance.
        /// </summary>
        public ObservableCollection<RaceInformation> SelectedRaceList
        {
            get
            {
                return this.selectedRaceList;
            }
            set
            {
                this.selectedRaceList = value;
                this.RaisePropertyChanged(() => SelectedRaceList);
            }
        }

        /// <summary>
        /// List of ethnicity from Repository Reference service.
        /// </summary>
        public List<ReferenceData> EthnicityList
        {
            get
            {
                return this.ethnicityList;
            }
            set
            {
                this.ethnicityList = value;
                this.RaisePropertyChanged(() => EthnicityList);
            }
        }

        public ObservableCollection<EthnicityInformation> SelectedEthnicityList
        {
            get
            {
                return this.selectedEthnicityList;
            }
            set
            {
                this.selectedEthnicityList = value;
                this.RaisePropertyChanged(() => SelectedEthnicityList);
            }
        }

        /// <summary>
        /// List of religion from Repository Reference service.
        /// </summary>
        public List<ReferenceData> ReligionList
        {
            get
            {
                return this.religionList;
            }
            set
            {
                this.religionList = value;
                this.RaisePropertyChanged(() => ReligionList);
            }
        }

        /// <summary>
        /// List of reason for no ssn from Repository Reference service.
        /// </summary>
        public List<ReferenceData> ReasonForNoSsnList
        {
            get
            {
                return this.reasonForNoSsnList;
            }
            set
            {
                this.reasonForNoSsnList = value;
                this.RaisePropertyChanged(() => ReasonForNoSsnList);
            }
        }

        public List<ReferenceData> PatientEligibilityList
        {
            get
            {
                return this.patientEligibilityList;
            }
            set
            {
                this.patientEligibilityList = value;
                this.RaisePropertyChanged(() => PatientEligibilityList);
            }
        }

        /// <summary>
        /// List of collection method from Repository Reference service.
        /// </summary>
        public List<ReferenceData> CollectionMethodList
        {
            get
            {
                return this.collectionMethodList;
            }
            set
            {
                this.collectionMethodList = value;
                this.RaisePropertyChanged(() => CollectionMethodList);
            }
        }

        /// <summary>
        /// List of beneficiary from Repository Reference service.
        /// </summary>
        public List<ReferenceData> BeneficiaryList
        {
            get
            {
                return this.beneficiaryList;
            }
            set
            {
                this.beneficiaryList = value;
                this.RaisePropertyChanged(() => BeneficiaryList);
            }
        }

        /// <summary>
        /// List of eligibility modifier from Repository Reference service.
        /// </summary>
        public List<EligibilityModifiers> EligibilityModifierList
        {
            get
            {
                return this.eligibilityModifierList;
            }

            set
            {
                this.eligibilityModifierList = value;
                this.RaisePropertyChanged(() => EligibilityModifierList);
            }
        }

        /// <summary>
        /// Recomputed each time a non-null eligibility status is selected; a null selection leaves
        /// the previous filter in place.
        /// </summary>
        public List<EligibilityModifiers> FilterdEligibilityModifierList
        {
            get
            {
                return this.filterdEligibilityModifierList;
            }

            set
            {
                this.filterdEligibilityModifierList = value;
                this.RaisePropertyChanged(() => FilterdEligibilityModifierList);
            }
        }

        /// <summary>
        /// List of ssn verification status from Repository Reference service.
        /// </summary>
        public List<ReferenceData> SSNVerificationStatusList
        {
            get
            {
                return this.ssnVerificationStatusList;
            }
            set
            {
                this.ssnVerificationStatusList = value;
                this.RaisePropertyChanged(() => SSNVerificationStatusList);
            }
        }

        public ObservableCollection<EligibilityModifiers> SelectedEligibilityModifierList
        {
            get
            {
                return this.selectedEligibilityModifierList;
            }
            set
            {
                this.selectedEligibilityModifierList = value;
                this.RaisePropertyChanged(() => SelectedEligibilityModifierList);
            }
        }

        public ICommand EmployerSearchCommand { get; set; }

        public ObservableCollection<Employer> EmployerSearchResults
        {
            get
            {
                return this.employerSearchResults;
            }
            set
            {
                this.employerSearchResults = value;
                this.RaisePropertyChanged(() => EmployerSearchResults);
            }
        }

        /// <summary>
        /// Recreated on every save in ExecuteDefaultCommand and filled by Mapper.Map plus the
        /// explicit list and employer values.
        /// </summary>
        public ChangePatientPersonalDetail ChangeMessage { get; set; }

        /// <summary>
        /// Setter-only. A null value is ignored. It must run after EligibilityModifierList is set,
        /// because the modifier lookup below reads that list.
        /// </summary>
        public PatientDemographics Demographics
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                // AutoMapper copies the demographics into this view model first; the lines after
                // it override or add what the mapping does not cover.
                Mapper.Map(value, this);
                // Developer Note: employer is mapped separately because it needs a little more work.
                PatientEmployer = value.Employer;
                // A null date of birth becomes default(DateTime) in the PatientsDateOfBirth
                // setter.
                PatientsDateOfBirth = value.DateOfBirth;

                if (value.EligibilityModifierReason != null && value.EligibilityModifierReason.Count > 0)
                {
                    // The modifier selection is cleared before refilling, but only when the
                    // patient has reasons; otherwise any earlier selection is kept.
                    SelectedEligibilityModifierList.Clear();
                    // Each reason is matched by modifier ID against the loaded list. Example:
                    // reasons with IDs 4 and 9 against a list holding only 4 select one item;
                    // reasons with a null modifier or no match are dropped.
                    SelectedEligibilityModifierList.AddRange(value.EligibilityModifierReason.Select(modifierReason => EligibilityModifierList.FirstOrDefault(x => modifierReason.EligibilityModifier != null && x.ID == modifierReason.EligibilityModifier.ID)).Where(modifier => modifier != null));
                }

                if (value.RaceInformations != null && value.RaceInformations.Count > 0)
                {
                    // Rows are appended without clearing, unlike the modifier list above.
                    SelectedRaceList.AddRange(value.RaceInformations);
                }
                else
                {
                    // A patient with no race rows gets one blank row so the editor has a last row
                    // to add from.
                    SelectedRaceList.Add(new RaceInformation() { CollectionMethodId = "1" });
                }

                if (value.EthnicityInformations != null && value.EthnicityInformations.Count > 0)
                {
                    SelectedEthnicityList.AddRange(value.EthnicityInformations);
                }
                else
                {
                    // Same as race: an empty ethnicity record starts with one blank row.
                    SelectedEthnicityList.Add(new EthnicityInformation() { CollectionMethodId = "1" });
                }

                if (value.SsnVerificationStatus == null || string.IsNullOrWhiteSpace(value.SsnVerificationStatus.Id))
                {
                    // A missing or blank verification status is replaced with "5" through the
                    // setter, which also revalidates.
                    SsnVerificationStatusId = "5";
                }

                // Forwards every add or remove in the modifier collection as a change of the whole
                // property. A new handler is attached each time this setter runs.
                this.SelectedEligibilityModifierList.CollectionChanged += (s, e) => this.RaisePropertyChanged(() => SelectedEligibilityModifierList);
            }
        }

        /// <summary>
        /// On save, the employer's ID is written to ChangeMessage.EmployerId, overriding any mapped
        /// EmployerId.
        /// </summary>
        public Employer PatientEmployer
        {
            get
            {
                return this.patientEmployer;
            }
            set
            {
                patientEmployer = value;
                RaisePropertyChanged(() => PatientEmployer);
                Validate();
            }
        }

        public ReferenceData SelectedEligibilityStatus
        {
            get
            {
                return this.selectedEligibilityStatus;
            }
            set
            {
                selectedEligibilityStatus = value;
                RaisePropertyChanged(() => SelectedEligibilityStatus);
                if (value != null)
                {
                    // Keeps modifiers whose Code equals the status Code. Example: status Code "A"
                    // keeps only modifiers with Code "A". EligibilityModifierList must already be
                    // loaded.
                    FilterdEligibilityModifierList = EligibilityModifierList.Where(x => x.Code == value.Code).ToList();
                }

                // Revalidates even when the value is null.
                Validate();
            }
        }

        private string _SocialSecurityNumber;

        /// <summary>
        /// Shares its backing field with SocialSecurityNumber. Only this setter updates
        /// PrintableSsn and clears ReasonForNoSsnId.
        /// </summary>
        public string SSN
        {
            get
            {
                return _SocialSecurityNumber;
            }

            set
            {
                // Setting the same value again does nothing, so the reason for no SSN is not
                // cleared and no validation runs.
                if (_SocialSecurityNumber == value)
                {
                    return;
                }

                // The raw value is shown by default and is masked only when the checks below pass.
                PrintableSsn = value;
                if (!string.IsNullOrWhiteSpace(value) && value.Length >= 9)
                {
                    // Substring(5) takes everything from the sixth character. For "123456789" that
                    // is "6789", giving "XXX-XX-6789".
                    string lastFour = value.Substring(5);
                    // A value whose tail ends in "P", such as "12345678P", or that already
                    // contains 'X', is shown as entered. Values shorter than 9 characters are
                    // never masked.
                    if ((!lastFour.EndsWith("P"))
                        && (!value.Contains('X')))
                    {
                        PrintableSsn = string.Format("XXX-XX-{0}", lastFour);
                    }
                }

                _SocialSecurityNumber = value;
                // A non-blank SSN clears any reason-for-no-SSN choice; a blank one leaves it as it
                // was.
                if (!string.IsNullOrWhiteSpace(SSN))
                {
                    ReasonForNoSsnId = null;
                }
                RaisePropertyChanged(() => SSN);
                Validate();
            }
        }

        /// <summary>
        /// Datetime of Dob.
        /// </summary>
        private DateTime _DateOfBirth;

        /// <summary>
        /// Shares _DateOfBirth with DateOfBirth. The getter never returns null: a null assignment
        /// stores default(DateTime), year 1.
        /// </summary>
        public DateTime? PatientsDateOfBirth
        {
            get
            {
                return _DateOfBirth;
            }

            set
            {
                _DateOfBirth = value ?? new DateTime();
                RaisePropertyChanged(() => PatientsDateOfBirth);
                Validate();
            }
        }

        public DateTime MaxDateValue { get; set; }

        public DateTime MinDateValue { get; set; }

        /// <summary>
        /// Can ssn be edited.
        /// </summary>
        public bool CanEditSocialSecurityNumber
        {
            get
            {
                return canEditSocialSecurityNumber;
            }

            set
            {
                canEditSocialSecurityNumber = value;
                RaisePropertyChanged(() => CanEditSocialSecurityNumber);
            }
        }

        public string PrintableSsn
        {
            get
            {
                return printableSsn;
            }

            set
            {
                printableSsn = value;
                RaisePropertyChanged(() => PrintableSsn);
            }
        }

        public bool DisplayRaceError
        {
            get
            {
                return this.displayRaceError;
            }

            set
            {
                this.displayRaceError = value;
                this.RaisePropertyChanged(() => DisplayRaceError);
            }
        }

        public bool DisplayEthnicityError
        {
            get
            {
                return this.displayEthnicityError;
            }

            set
            {
                this.displayEthnicityError = value;
                this.RaisePropertyChanged(() => DisplayEthnicityError);
            }
        }

        public bool IsEthnicityRequired 
        {
            get
            {
                return this.isEthnicityRequired;
            }

            set
            {
                this.isEthnicityRequired = value;
                this.RaisePropertyChanged(() => IsEthnicityRequired);
            }
        }

        public bool IsRaceRequired
        {
            get
            {
                return this.isRaceRequired;
            }

            set
            {
                this.isRaceRequired = value;
                this.RaisePropertyChanged(() => IsRaceRequired);
            }
        }
        #endregion

        /// <summary>
        /// Returns the view model.
        /// </summary>
        public override string ToString()
        {
            return "Personal Detail";
        }

        #region PatientWorkspaceEditViewModel Members
        /// <summary>
        /// Runs when the view is navigated to. IsBusy stays true until the combined load completes.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            // Call base initialization code
            base.Initialize(navigationContext);

            // Set busy flag
            IsBusy = true;

            // Get demographics
            var patient = this.DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", this.PatientId, false, 5);
            // Registration parameters are requested for the current division, keyed by its ID in
            // invariant-culture form.
            var regParams = this.DataQueryService.GetDataItem<RegistrationParameters>("RegistrationParameters", this.AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture), false, 480);

            var eligibilitymodifierList = DataQueryService.GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all", false, 480);

            // Reference Data
            var referenceDataSet = Observable.CombineLatest<object>(
                    this.Ref.State,
                    this.Ref.Sex,
                    this.Ref.EmploymentStatus,
                    this.Ref.MaritalStatus,
                    this.Ref.Race,
                    this.Ref.Ethnicity,
                    this.Ref.Religion,
                    this.Ref.ReasonForNoSSN,
                    this.Ref.PatientEligibility,
                    this.Ref.RaceAndEthnicityCollectionMethod,
                    this.Ref.Beneficiary,
                    eligibilitymodifierList,
                    this.Ref.SSNVerificationStatus,
                    patient,
                    regParams // this is need for required fields 'ETHNICITY INFORMATION' and 'RACE'
            );

            // Allow ssn to be changed?
            CanEditSocialSecurityNumber = ActionCatalog.CanExecute("ViewSsnAction");

            // CombineLatest emits only after every source has produced a value, and again whenever
            // any source produces another. The completion handler runs once all sources complete.
            referenceDataSet.Subscribe(
                    xlist =>
                    {
                        // The indexes must follow the argument order given to CombineLatest:
                        // patient is 13 and the registration parameters are 14. A wrong cast
                        // through 'as' yields null.
                        StateList = xlist[0] as List<ReferenceData>;
                        SexList = xlist[1] as List<ReferenceData>;
                        EmploymentStatusList = xlist[2] as List<ReferenceData>;
                        MaritalStatusList = xlist[3] as List<ReferenceData>;
                        // Only the race list drops inactive entries; every other list is used as
                        // received. A null race list would throw here.
                        RaceList = (xlist[4] as List<ReferenceData>).Where(x => !x.Inactive).ToList();
                        EthnicityList = xlist[5] as List<ReferenceData>;
                        ReligionList = xlist[6] as List<ReferenceData>;
                        ReasonForNoSsnList = xlist[7] as List<ReferenceData>;
                        PatientEligibilityList = xlist[8] as List<ReferenceData>;
                        CollectionMethodList = xlist[9] as List<ReferenceData>;
                        BeneficiaryList = xlist[10] as List<ReferenceData>;
                        // Assigned before Demographics on purpose, because the Demographics setter
                        // looks modifiers up in this list.
                        EligibilityModifierList = xlist[11] as List<EligibilityModifiers>;
                        SSNVerificationStatusList = xlist[12] as List<ReferenceData>;
                        Demographics = xlist[13] as PatientDemographics;
                        // Adds required-field rules and may turn on the race and ethnicity
                        // required flags. It runs on every emission.
                        OnRegistrationParametersLoaded(xlist[14] as RegistrationParameters);
                    },
                    () =>
                    {
                        // Disable ssn edit if already verified
                        // The SSN should not be editable if the SSN Verification status = Verified
                        if (SsnVerificationStatusId == "1")
                        {
                            // Runs after the onNext handler, so SsnVerificationStatusId already
                            // holds the mapped value or the default "5".
                            CanEditSocialSecurityNumber = false;
                        }

                        // Start Dirty tracking
                        this.BeginDirtyTracking();                        

                        // Set busy flag
                        IsBusy = false;                        

                        // Set default focus
                        this.SetSecondaryFocus = false;
                        // Both focus flags are cleared, then exactly one is set: default focus
                        // when the SSN is editable, secondary focus otherwise.
                        this.SetDefaultFocus = false;
                        if (CanEditSocialSecurityNumber)
                        {
                            this.SetDefaultFocus = true;
                        }
                        else
                        {
                            this.SetSecondaryFocus = true;
                        }
                    });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With nothing edited, the workspace is reset and no message is sent.
            if (!IsDirty && !IsRaceInfoChanged && !IsEthnicityInfoChanged)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            // Stops here when validation fails, before any message is built.
            if (!Validate())
                return;

            ChangeMessage = new ChangePatientPersonalDetail();
            // AutoMapper fills the message from this view model; the list and employer values
            // below are then set by hand.
            Mapper.Map(this, ChangeMessage);

            // Always a new list, left empty when no modifiers are selected.
            ChangeMessage.EligibilityModifierReason = new List<string>();

            if (SelectedEligibilityModifierList != null && SelectedEligibilityModifierList.Count > 0)
            {
                foreach (var eligiblity in SelectedEligibilityModifierList)
                {
                    // Modifier IDs are sent as invariant-culture strings.
                    ChangeMessage.EligibilityModifierReason.Add(Convert.ToString(eligiblity.ID, CultureInfo.InvariantCulture));
                }
            }

            if (SelectedRaceList != null && SelectedRaceList.Count > 0)
            {
                // The dictionary is built only when rows exist. Blank rows are skipped and each
                // entry maps RaceId to its collection method. Dictionary.Add requires each RaceId
                // to appear only once, the same rule the selection check reports.
                ChangeMessage.RaceInformation = new Dictionary<string, string>();
                foreach (var race in SelectedRaceList)
                {
                    if (!string.IsNullOrEmpty(race.RaceId))
                    {
                        ChangeMessage.RaceInformation.Add(race.RaceId, race.CollectionMethodId);
                    }
                }
            }

            if (SelectedEthnicityList != null && SelectedEthnicityList.Count > 0)
            {
                // Built the same way as race: EthnicityId to collection method, with blank rows
                // skipped.
                ChangeMessage.EthnicityInformation = new Dictionary<string, string>();
                foreach (var ethnicity in SelectedEthnicityList)
                {
                    if (!string.IsNullOrEmpty(ethnicity.EthnicityId))
                    {
                        ChangeMessage.EthnicityInformation.Add(ethnicity.EthnicityId, ethnicity.CollectionMethodId);
                    }
                }
            }

            // Without an employer, EmployerId is null; otherwise it is the employer ID as an
            // invariant-culture string.
            ChangeMessage.EmployerId = PatientEmployer != null ? Convert.ToString(PatientEmployer.ID, CultureInfo.InvariantCulture) : null;

            MessageService.Execute(ChangeMessage).Subscribe(
                res =>
                {
                    // Only the first response is examined. On success, a profile-changed event is
                    // published and the workspace is reset.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.PersonalDetails));
                        KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                    }
                    else
                    {
                        // The failure text is looked up in the module's error resources using the
                        // response code as the key.
                        this.RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                    }

                    // The default-command observer is completed on both success and failure.
                    this.DefaultCommandCompletedObserver.OnCompleted();
                });
        }

        /// <summary>
        /// Handler for when patient reg paramaters are loaded.
        /// </summary>
        private void OnRegistrationParametersLoaded(RegistrationParameters regParams)
        {
            // Keeps the site entries named "VA PATIENT" or "PATIENT". A null regParams would throw
            // here. The query is lazy and is re-run by each use below.
            var mandatoryFields = regParams.MandatoryFieldsSite.Where(file => file.SiteRequiredFileName == "VA PATIENT" || file.SiteRequiredFileName == "PATIENT");
            ((PersonalDetailEditViewModelValidator)Validator).AddRequiredRules(mandatoryFields);

            // A required "ETHNICITY INFORMATION" field turns the flag on. Nothing here turns it
            // back off.
            if (mandatoryFields.Any(siteField => siteField.RequiredFieldName.Any(field => field.Required && field.RequiredField == "ETHNICITY INFORMATION")))
            {
                this.IsEthnicityRequired = true;
            }

            // Same check for a required "RACE" field.
            if (mandatoryFields.Any(siteField => siteField.RequiredFieldName.Any(field => field.Required && field.RequiredField == "RACE")))
            {
                this.IsRaceRequired = true;
            }
        }
        #endregion

        #region Record field properties

        /// <summary>
        /// Each record field property below stores its value, raises PropertyChanged and
        /// revalidates. EligibilityModifierReason and RaceInformation do not revalidate.
        /// </summary>
        public string MessageId
        {
            get
            {
                return _MessageId;
            }

            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }

        /// <summary>
        /// Writes the same field as SSN but skips masking and the reason-for-no-SSN reset, and
        /// raises PropertyChanged only for this name.
        /// </summary>
        public string SocialSecurityNumber
        {
            get
            {
                return _SocialSecurityNumber;
            }

            set
            {
                _SocialSecurityNumber = value;
                RaisePropertyChanged(() => SocialSecurityNumber);
                Validate();
            }
        }

        public string ReasonForNoSsnId
        {
            get
            {
                return _ReasonForNoSsnId;
            }

            set
            {
                _ReasonForNoSsnId = value;
                RaisePropertyChanged(() => ReasonForNoSsnId);
                Validate();
            }
        }

        /// <summary>
        /// Shares _DateOfBirth with PatientsDateOfBirth, but raises PropertyChanged only for
        /// DateOfBirth.
        /// </summary>
        public DateTime DateOfBirth
        {
            get
            {
                return _DateOfBirth;
            }

            set
            {
                _DateOfBirth = value;
                RaisePropertyChanged(() => DateOfBirth);
                Validate();
            }
        }

        /// <summary>
        /// The gender command checks this value for "U" after the binding updates it.
        /// </summary>
        public string SexId
        {
            get
            {
                return _SexId;
            }

            set
            {
                _SexId = value;
                RaisePropertyChanged(() => SexId);
                Validate();
            }
        }

        public string MaritalStatusId
        {
            get
            {
                return _MaritalStatusId;
            }

            set
            {
                _MaritalStatusId = value;
                RaisePropertyChanged(() => MaritalStatusId);
                Validate();
            }
        }

        public string BirthCity
        {
            get
            {
                return _BirthCity;
            }

            set
            {
                _BirthCity = value;
                RaisePropertyChanged(() => BirthCity);
                Validate();
            }
        }

        public string BirthStateId
        {
            get
            {
                return _BirthStateId;
            }

            set
            {
                _BirthStateId = value;
                RaisePropertyChanged(() => BirthStateId);
                Validate();
            }
        }

        public string ReligiousPreferenceId
        {
            get
            {
                return _ReligiousPreferenceId;
            }

            set
            {
                _ReligiousPreferenceId = value;
                RaisePropertyChanged(() => ReligiousPreferenceId);
                Validate();
            }
        }

        public string BeneficiaryId
        {
            get
            {
                return _BeneficiaryId;
            }

            set
            {
                _BeneficiaryId = value;
                RaisePropertyChanged(() => BeneficiaryId);
                Validate();
            }
        }

        public string EligibilityStatusId
        {
            get
            {
                return _EligibilityStatusId;
            }

            set
            {
                _EligibilityStatusId = value;
                RaisePropertyChanged(() => EligibilityStatusId);
                Validate();
            }
        }

        public string EthnicityInformationId
        {
            get
            {
                return _EthnicityInformationId;
            }

            set
            {
                _EthnicityInformationId = value;
                RaisePropertyChanged(() => EthnicityInformationId);
                Validate();
            }
        }

        public string EthnicityMethodOfCollectionId
        {
            get
            {
                return _EthnicityMethodOfCollectionId;
            }

            set
            {
                _EthnicityMethodOfCollectionId = value;
                RaisePropertyChanged(() => EthnicityMethodOfCollectionId);
                Validate();
            }
        }

        public string EmployerId
        {
            get
            {
                return _EmployerId;
            }

            set
            {
                _EmployerId = value;
                RaisePropertyChanged(() => EmployerId);
                Validate();
            }
        }

        public string EmploymentStatusId
        {
            get
            {
                return _EmploymentStatusId;
            }

            set
            {
                _EmploymentStatusId = value;
                RaisePropertyChanged(() => EmploymentStatusId);
                Validate();
            }
        }

        /// <summary>
        /// The completion handler in Initialize reads "1" here to turn off SSN editing.
        /// </summary>
        public string SsnVerificationStatusId
        {
            get
            {
                return _SsnVerificationStatusId;
            }

            set
            {
                _SsnVerificationStatusId = value;
                RaisePropertyChanged(() => SsnVerificationStatusId);
                Validate();
            }
        }

        /// <summary>
        /// On save, ExecuteDefaultCommand builds the message's modifier list from
        /// SelectedEligibilityModifierList.
        /// </summary>
        public List<string> EligibilityModifierReason
        {
            get
            {
                return _EligibilityModifierReason;
            }

            set
            {
                _EligibilityModifierReason = value;
                RaisePropertyChanged(() => EligibilityModifierReason);
            }
        }

        /// <summary>
        /// Unlike most record properties, setting this list does not revalidate.
        /// </summary>
        public List<string> RaceInformation
        {
            get
            {
                return _RaceInformation;
            }

            set
            {
                _RaceInformation = value;
                RaisePropertyChanged(() => RaceInformation);
            }
        }

        #endregion
    }
}
