/*
 * Backs the screen that adds or edits an insurance policy holder and the patients covered under
 * that policy. Initialize reads a PolicyHolderId navigation parameter. When it is empty the screen
 * starts in add mode and loads the insurer; otherwise it loads the holder, its members and the
 * reference lists. Two completion flags make focus and dirty tracking start only after both the
 * coverage-type load and the main load finish. Member add, edit, remove and inactivate actions
 * work on SelectedMember through the separate MemberViewModel panel and record pending changes in
 * CrudManager rather than sending them. The default command turns the holder's fields and
 * CrudManager's added and updated members into one batch of messages, and the first response
 * decides whether the screen navigates on or shows an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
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
using Brinotec.Modules.PatientInsurance.Validators;
using Brinotec.Modules.PatientProfile.Models;
using Resources = Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PolicyHolderEditViewModel : InsuranceViewModelBase
    {
        /// <summary>
        /// Rebuilt on every save in ExecuteDefaultCommand. The holder message is always added
        /// first, so its response is the one at index 0 that decides success.
        /// </summary>
        public List<IMessage> Messages { get; set; }
       
        /// <summary>
        /// Creates the validator, the pending-change tracker, the date-picker bounds, every command
        /// and empty result collections, so bindings never see a null collection before Initialize
        /// loads data. The member panel starts closed: no selection, add panel hidden and
        /// IsAddNewPolicyMember null, the value meaning neither adding nor editing.
        /// </summary>
        public PolicyHolderEditViewModel()
        {
            Validator = new PolicyHolderEditViewModelValidator();
            CrudManager = new ModelCrudManager<string>();
            TodayDate = DateTime.Today;
            MinDateOfBirth = new DateTime(1870, 12, 31);
            // Date of birth may be no later than today, and eligibility dates may run up to two
            // years past today. These bounds are computed once here, so they do not move if the
            // screen stays open past midnight.
            MaxDateOfBirth = TodayDate;
            MinEligibilityDate = new DateTime(1960, 1, 1);
            MaxEligibilityDate = DateTime.Today.AddYears(2);
            // Each search command fills its own result collection, created below, so the holder
            // search, member search, employer search and group search keep separate suggestion
            // lists.
            PolicyHolderPatientSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPolicyHolderPatientSearch);
            PatientSelectedCommand = new DelegateCommand<PatientSearch>(SetPolicyHolderAsPatient);
            EmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnEmployerSearch);
            EmployerGroupSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnEmployerGroupSearch);
            AddPolicyMemberCommand = new DelegateCommand<object>(OnAddPolicyMember);
            CancelPolicyMemberCommand = new DelegateCommand(OnCancelPolicyMember);
            // Edit, remove and inactivate have CanExecute checks on the grid row passed as
            // parameter; add, cancel and save have none and rely on CanEditPolicyMembers and panel
            // state instead.
            EditPolicyMemberCommand = new DelegateCommand<PatientPrivateInsurer>(OnEditPolicyMember,
                CanEditPolicyMember);
            RemovePolicyMemberCommand = new DelegateCommand<PatientPrivateInsurer>(OnRemovePolicyMember,
                CanRemovePolicyMember);
            InactivatePolicyMemberCommand = new DelegateCommand<PatientPrivateInsurer>(OnInactivatePolicyMember,
                CanInactivatePolicyMember);
            SearchPatientCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnSearchPatient);
            PolicyMemberSelectedCommand = new DelegateCommand<PatientSearch>(OnPolicyMemberSelected);
            SavePolicyMemberCommand = new DelegateCommand(OnSaveMemberCommand);
            InactivateCommand = new DelegateCommand(OnInactivate);
            // All collections start empty rather than null; PolicyMembers is later replaced by
            // copies, so bindings must go through the property.
            PolicyHolderPatientSearchResults = new ObservableCollection<PatientSearch>();
            PatientSearchResults = new ObservableCollection<PatientSearch>();
            EmployerResults = new ObservableCollection<Employer>();
            EmployerGroupResults = new ObservableCollection<EmployerGroupInsurance>();
            PolicyMembers = new ObservableCollection<PatientPrivateInsurer>();
            CoverageTypes = new List<CoverageType>();
            MemberViewModel = new PolicyMemberViewModel();
            ShowAddPolicyMember = false;
            IsAddNewPolicyMember = null;
            SelectedMember = null;
        }

        /// <summary>
        /// Holds member changes not yet sent. OnSaveMemberCommand, OnInactivatePolicyMember,
        /// OnInactivate and UpdatePolicyMembers add to it, and OnRemovePolicyMember takes from it.
        /// ExecuteDefaultCommand turns its AddedModels and UpdatedModels into messages.
        /// </summary>
        public ModelCrudManager<string> CrudManager;
        /// <summary>
        /// coverageTypeComplete and mainCallComplete join the two loads started in Initialize. Each
        /// completion sets its own flag and calls CompleteInitialize only if the other flag is
        /// already set, so CompleteInitialize is called after whichever load finishes last.
        /// </summary>
        private bool coverageTypeComplete;
        private bool mainCallComplete;
        private IDisposable policyHolderSubscription;
        private IDisposable subscription;

        #region Datalist Properties

        #region Validation timing properties

        /// <summary>
        /// Each required flag only stores its value and raises change notification; unlike the data
        /// fields further down, changing one does not rerun validation.
        /// </summary>
        private bool isPolicyNumberRequired;
        public bool IsPolicyNumberRequired
        {
            get { return isPolicyNumberRequired; }
            set
            {
                isPolicyNumberRequired = value;
                RaisePropertyChanged(() => IsPolicyNumberRequired);
            }
        }

        private bool isGroupNameRequired;
        public bool IsGroupNameRequired
        {
            get { return isGroupNameRequired; }
            set
            {
                isGroupNameRequired = value;
                RaisePropertyChanged(() => IsGroupNameRequired);
            }
        }
        private bool isCityRequired;
        public bool IsCityRequired
        {
            get { return isCityRequired; }
            set
            {
                isCityRequired = value;
                RaisePropertyChanged(() => IsCityRequired);
            }
        }

        private bool isStateRequired;
        public bool IsStateRequired
        {
            get { return isStateRequired; }
            set
            {
                isStateRequired = value;
                RaisePropertyChanged(() => IsStateRequired);
            }
        }

        private bool isStreetRequired;
        public bool IsStreetRequired
        {
            get { return isStreetRequired; }
            set
            {
                isStreetRequired = value;
                RaisePropertyChanged(() => IsStreetRequired);
            }
        }

        private bool isZipRequired;
        public bool IsZipRequired
        {
            get { return isZipRequired; }
            set
            {
                isZipRequired = value;
                RaisePropertyChanged(() => IsZipRequired);
            }
        }

        private bool isPhoneRequired;
        public bool IsPhoneRequired
        {
            get { return isPhoneRequired; }
            set
            {
                isPhoneRequired = value;
                RaisePropertyChanged(() => IsPhoneRequired);
            }
        }

        private bool isEmploymentStatusRequired;
        public bool IsEmploymentStatusRequired
        {
            get { return isEmploymentStatusRequired; }
            set
            {
                isEmploymentStatusRequired = value;
                RaisePropertyChanged(() => IsEmploymentStatusRequired);
            }
        }

        private bool isDateOfBirthRequired;
        public bool IsDateOfBirthRequired
        {
            get { return isDateOfBirthRequired; }
            set
            {
                isDateOfBirthRequired = value;
                RaisePropertyChanged(() => IsDateOfBirthRequired);
            }
        }

        #endregion

        /// <summary>
        /// This property is used to load the appropriate value into this VM.
        /// </summary>
        public PolicyHolder PolicyHolder
        {
            // Write-only. AutoMapper copies the holder's matching properties onto this view model.
            // The original policy number and coverage type are then kept as the baseline that
            // IsPolicyHolderDirty compares against. Insurer, Employer and Group go through their
            // setters, so InsurerAddress is rebuilt and validation reruns.
            set
            {
                Mapper.Map(value, this);
                // The map runs before this check, so a null holder returns without touching the
                // baseline or the related selections.
                if (value == null)
                {
                    return;
                }
                OldPolicyNumber = value.PolicyNumber;
                // The coverage type may be absent. The baseline is then null, so choosing any
                // coverage later makes IsPolicyHolderDirty report a change.
                OldCoverageTypeId = (value.CoverageType == null ? (long?)null : value.CoverageType.ID);
                Insurer = value.InsuranceCompany;
                SelectedEmployer = value.Employer; 
                SelectedGroupInsurance = value.Group;
            }
        }

        private PatientPrivateInsurer selectedMember;

        public PatientPrivateInsurer SelectedMember
        {

            get { return selectedMember; }
            set
            {
                // The three flags are first reset to false and then assigned their final value.
                // Remove and inactivate end up allowed only for a member whose Transient flag is
                // set, while edit needs only a non-null member.
                CanInactivatePolicyHolder = CanRemovePolicyHolder = IsSelectedMemberTransient = false;
                CanEditPolicyHolder = (value != null);
                CanRemovePolicyHolder = CanInactivatePolicyHolder = IsSelectedMemberTransient = value != null && value.Transient;
                // The field is stored after the flags, so the Validate call below sees the new
                // selection.
                selectedMember = value;
                RaisePropertyChanged(() => SelectedMember);
                Validate();
            }
        }

        private PatientSearch selectedPolicyHolderPatient;

        public PatientSearch SelectedPolicyHolderPatient
        {
            get { return selectedPolicyHolderPatient; }
            set
            {
                // A search result with no ID is the entry for a holder who is not yet a patient.
                // Its display text carries an "Add " prefix that is removed, so "Add Holder Name"
                // becomes "Holder Name". Either way, choosing an entry hides the top-level patient
                // search.
                if (value != null)
                {
                    if (string.IsNullOrEmpty(value.ID))
                    {
                        IsTopLevelPatientSearchVisible = false;
                        PolicyHolderName = value.ActualName.Replace("Add ", "");    
                    }
                    else
                    {
                        IsTopLevelPatientSearchVisible = false;
                        PolicyHolderName = value.ActualName;
                    }
                }
                // A null value clears the selection but leaves PolicyHolderName as it was.
                selectedPolicyHolderPatient = value;
                RaisePropertyChanged(() => SelectedPolicyHolderPatient);
                Validate();
            }
        }
        
        private Insurer insurer;

        public Insurer Insurer
        {
            get { return insurer; }
            set
            {
                // The address is built from the incoming value before it is stored, so a null
                // insurer or one without a state sets InsurerAddress to an empty string.
                InsurerAddress = BuildInsurerAddress(value);
                insurer = value;
                RaisePropertyChanged(() => Insurer);
            }
        }

        private String insurerAddress;

        public String InsurerAddress
        {
            get { return insurerAddress; }
            set
            {
                insurerAddress = value;
                RaisePropertyChanged(() => InsurerAddress);
                Validate();
            }
        }

        /// <summary>
        /// The editing panel for one policy member. Its values are copied into SelectedMember only
        /// when the member is saved, so cancelling discards them.
        /// </summary>
        private PolicyMemberViewModel memberViewModel;
        public PolicyMemberViewModel MemberViewModel
        {
            get { return memberViewModel; }
            set
            {
                memberViewModel = value;
                RaisePropertyChanged(() => MemberViewModel);
            }
        }

        private Employer selectedEmployer;
        public Employer SelectedEmployer
        {
            get { return selectedEmployer; }
            set
            {
                selectedEmployer = value;
                RaisePropertyChanged(() => SelectedEmployer);
                Validate();
            }
        }

        private EmployerGroupInsurance selectedGroupInsurance;
        public EmployerGroupInsurance SelectedGroupInsurance
        {
            get { return selectedGroupInsurance; }
            set 
            {
                selectedGroupInsurance = value;
                RaisePropertyChanged(() => SelectedGroupInsurance);
                Validate();
            }
        }

        /// <summary>
        /// CanEditPolicyHolder, CanRemovePolicyHolder and CanInactivatePolicyHolder are driven by
        /// the SelectedMember setter, separately from the CanExecute checks of the member commands.
        /// </summary>
        private Boolean canEditPolicyHolder;
        public Boolean CanEditPolicyHolder
        {
            get { return canEditPolicyHolder; }
            set
            {
                canEditPolicyHolder = value;
                RaisePropertyChanged(() => CanEditPolicyHolder);
            }
        }

        private Boolean canRemovePolicyHolder;
        public Boolean CanRemovePolicyHolder
        {
            get { return canRemovePolicyHolder; }
            set
            {
                canRemovePolicyHolder = value;
                RaisePropertyChanged(() => CanRemovePolicyHolder);
            }
        }

        private Boolean canInactivatePolicyHolder;
        public Boolean CanInactivatePolicyHolder
        {
            get { return canInactivatePolicyHolder; }
            set
            {
                canInactivatePolicyHolder = value;
                RaisePropertyChanged(() => CanInactivatePolicyHolder);
            }
        }        

        private List<ReferenceData> employmentStatusList;
        public List<ReferenceData> EmploymentStatusList
        {
            get { return employmentStatusList; }
            set
            {
                employmentStatusList = value;
                RaisePropertyChanged(() => EmploymentStatusList);
            }
        }

        private List<ReferenceData> genderList;
        public List<ReferenceData> GenderList
        {
            get { return genderList; }
            set
            {
                genderList = value;
                RaisePropertyChanged(() => GenderList);
            }
        }

        private List<ReferenceData> stateList;

        public List<ReferenceData> StateList
        {
            get { return stateList; }
            set
            {
                stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }
        private List<ReferenceData> relationshipList;

        public List<ReferenceData> RelationshipList
        {
            get { return relationshipList; }
            set
            {
                relationshipList = value;
                RaisePropertyChanged(() => RelationshipList);
            }
        }

        /// <summary>
        /// Replaced, not appended, each time the coverage-type query in Initialize delivers items.
        /// </summary>
        private List<CoverageType> coverageTypes;
        public List<CoverageType> CoverageTypes
        {
            get { return coverageTypes; }
            set
            {
                coverageTypes = value;
                RaisePropertyChanged(() => CoverageTypes);
            }
        }

        private ObservableCollection<PatientSearch> policyHolderPatientSearchResults;
        public ObservableCollection<PatientSearch> PolicyHolderPatientSearchResults
        {
            get { return policyHolderPatientSearchResults; }
            set
            {
                policyHolderPatientSearchResults = value;
                RaisePropertyChanged(() => PolicyHolderPatientSearchResults);
            }
        }

        private ObservableCollection<PatientSearch> patientSearchResults;

        public ObservableCollection<PatientSearch> PatientSearchResults
        {
            get { return patientSearchResults; }
            set
            {
                patientSearchResults = value;
                RaisePropertyChanged(() => PatientSearchResults);
            }
        }

        private ObservableCollection<Employer> employerSearchResults;

        public ObservableCollection<Employer> EmployerResults
        {
            get { return employerSearchResults; }
            set 
            {
                employerSearchResults = value;
                RaisePropertyChanged(() => EmployerResults);
            }
        }

        private ObservableCollection<EmployerGroupInsurance> employerGroupResults;

        public ObservableCollection<EmployerGroupInsurance> EmployerGroupResults
        {
            get { return employerGroupResults; }
            set
            {
                employerGroupResults = value;
                RaisePropertyChanged(() => EmployerGroupResults);
            }
        }

        /// <summary>
        /// Several handlers replace this collection with a copy after changing it. Anything holding
        /// the old instance stops seeing updates, so always read it through the property.
        /// </summary>
        private ObservableCollection<PatientPrivateInsurer> policyMembers;

        public ObservableCollection<PatientPrivateInsurer> PolicyMembers
        {
            get { return policyMembers; }
            set
            {
                policyMembers = value;
                RaisePropertyChanged(() => PolicyMembers);
            }
        }          

        private Boolean showAddPolicyMember;
        public Boolean ShowAddPolicyMember
        {
            get { return showAddPolicyMember; }
            set
            {
                showAddPolicyMember = value;
                RaisePropertyChanged(() => ShowAddPolicyMember);
            }
        }

        /// <summary>
        /// Three-state: true while a new member is being added, false while an existing one is
        /// edited, and null when the member panel is closed.
        /// </summary>
        private Boolean? isAddNewPolicyMember;

        public Boolean? IsAddNewPolicyMember
        {
            get { return isAddNewPolicyMember; }
            set 
            {
                isAddNewPolicyMember = value;
                RaisePropertyChanged(() => IsAddNewPolicyMember);
            }
        }

        private Boolean isSelectedMemberTransient;

        public Boolean IsSelectedMemberTransient
        {
            get { return isSelectedMemberTransient; }
            set
            {
                isSelectedMemberTransient = value;
                RaisePropertyChanged(() => IsSelectedMemberTransient);
            }
        }

        private Boolean isTopLevelPatientSearchVisible;
        public Boolean IsTopLevelPatientSearchVisible
        {
            get { return isTopLevelPatientSearchVisible; }
            set
            {
                isTopLevelPatientSearchVisible = value;
                RaisePropertyChanged(() => IsTopLevelPatientSearchVisible);
            }
        }

        /// <summary>
        /// Gate for adding members. It stays false in add mode and is false while the member panel
        /// is open, so a second add cannot start before the first is saved or cancelled.
        /// </summary>
        private Boolean canEditPolicyMembers;

        public Boolean CanEditPolicyMembers
        {
            get { return canEditPolicyMembers; }
            set
            {
                canEditPolicyMembers = value;
                RaisePropertyChanged(() => CanEditPolicyMembers);
            }
        }
        
        public ICommand PolicyHolderPatientSearchCommand { get; set; }

        #endregion

        public DateTime MinDateOfBirth { get; set; }
        public DateTime MaxDateOfBirth { get; set; }
        public DateTime TodayDate { get; set; }
        public DateTime MinEligibilityDate { get; set; }
        public DateTime MaxEligibilityDate { get; set; }

        public ICommand PatientSelectedCommand { get; set; }
        public ICommand PolicyMemberSelectedCommand { get; set; }

        public ICommand EmployerSearchCommand { get; set; }

        public ICommand EmployerGroupSearchCommand { get; set; }

        public ICommand AddPolicyMemberCommand { get; set; }

        public ICommand CancelPolicyMemberCommand { get; set; }

        public ICommand EditPolicyMemberCommand { get; set; }

        public ICommand RemovePolicyMemberCommand { get; set; }

        public ICommand InactivatePolicyMemberCommand { get; set; }

        public ICommand SearchPatientCommand { get; set; }

        public ICommand SavePolicyMemberCommand { get; set; }

        public ICommand InactivateCommand { get; set; }

        #region commands implementation and supporting methods

        /// <summary>
        /// Opens the member panel for a new member. A fresh PatientPrivateInsurer becomes
        /// SelectedMember and is mapped into MemberViewModel, so values left from a previous edit
        /// are overwritten. The member is not put into PolicyMembers or CrudManager until
        /// OnSaveMemberCommand.
        /// </summary>
        private void OnAddPolicyMember(object obj) 
        {
            if (!CanEditPolicyMembers)
            {
                return;
            }   
            SelectedMember = new PatientPrivateInsurer();
            // Member is cleared before the map, so the patient picked for an earlier member does
            // not carry over to this one.
            MemberViewModel.Member = null;
            Mapper.Map(SelectedMember, MemberViewModel);
            // Without an effective date, the start date keeps whatever the map set. The end date
            // always follows the holder's ExpirationDate, null included.
            if (EffectiveDate != null)
            {
                MemberViewModel.EligibilityStartDate = (DateTime)EffectiveDate;    
            }            
            MemberViewModel.EligibilityEndDate = (ExpirationDate == null ? (DateTime?)null : (DateTime)ExpirationDate);
            ShowAddPolicyMember = true;
            CanEditPolicyMembers = false;
            Validate();
            // Focus moves from the main form to the member panel, and IsAddNewPolicyMember marks
            // add mode.
            SetDefaultFocus = false;
            IsAddNewPolicyMember = SetSecondaryFocus = true;
        }

        /// <summary>
        /// Editing needs a row and a holder that already has an ID, so members cannot be edited
        /// while the holder is being added.
        /// </summary>
        private bool CanEditPolicyMember(PatientPrivateInsurer member)
        {
            return member != null && !string.IsNullOrEmpty(PolicyHolderId);
        }

        /// <summary>
        /// Works on SelectedMember, not the command parameter, so the row passed in must also be
        /// the selected one. The relationship id is copied by hand after the map, and
        /// IsAddNewPolicyMember false marks edit mode.
        /// </summary>
        private void OnEditPolicyMember(PatientPrivateInsurer member)
        {
            Mapper.Map(SelectedMember, MemberViewModel);
            MemberViewModel.RelationshipToInsuredId = SelectedMember.RelationshipToInsured.Id;
            ShowAddPolicyMember = true;
            CanEditPolicyMembers = false;
            Validate();
            SetDefaultFocus = SetSecondaryFocus = false;
            IsAddNewPolicyMember = false;
        }

        /// <summary>
        /// Commits the member panel; if the panel is invalid, nothing changes. The panel's values
        /// are mapped onto SelectedMember, which is registered with CrudManager unless it is a
        /// transient member already recorded as added. PolicyMembers is then updated so the grid
        /// shows the new or changed row, the panel closes and member adding is enabled again.
        /// </summary>
        private void OnSaveMemberCommand()
        {            
            if (MemberViewModel == null || MemberViewModel.IsViewModelValid() == false)
            {
                return;
            }

            Mapper.Map(MemberViewModel, SelectedMember);
            // Existing members are registered on every save. Transient members are registered only
            // on their first save; a transient member saved again stays in AddedModels and only
            // its values change.
            if (!SelectedMember.Transient || !CrudManager.AddedModels.Contains(SelectedMember))
            {
                // Duplicate check for new members. Member IDs begin with the patient key, so an
                // existing ID such as "1234-5" matches a new member whose PatientKey is "1234",
                // and the save is refused with an error.
                if (SelectedMember.Transient && PolicyMembers.Any(x => !string.IsNullOrEmpty(x.ID) && x.ID.StartsWith(SelectedMember.PatientKey)))
                {
                    var errorMsg = string.Format("{0} is already a member for this policy.",
                                                 MemberViewModel.Member != null
                                                     ? MemberViewModel.Member.ActualName
                                                     : "Patient");
                    this.RaiseErrorNotification("Add Policy Member", errorMsg, null);
                    return;
                }
                CrudManager.AddOrUpdateModel(SelectedMember);
            }
            // A new member not yet listed is appended. Otherwise its row is removed and reinserted
            // at the same index, and the collection is replaced by a copy, so both the
            // collection's bindings and the PolicyMembers property refresh the edited values.
            if (SelectedMember.Transient)
            {
                if (!PolicyMembers.Contains(SelectedMember))
                {
                    PolicyMembers.Add(SelectedMember);    
                }
                else
                {
                    var selMember = SelectedMember;                    
                    var inx = PolicyMembers.IndexOf(SelectedMember);
                    PolicyMembers.RemoveAt(inx);
                    PolicyMembers.Insert(inx, selMember);
                    var members = PolicyMembers.ToList();
                    PolicyMembers = new ObservableCollection<PatientPrivateInsurer>(members);
                }
            }
            else
            {
                // This path needs SelectedMember to be in PolicyMembers. IndexOf would otherwise
                // return -1, and RemoveAt would then throw ArgumentOutOfRangeException.
                var selMember = SelectedMember;
                var inx = PolicyMembers.IndexOf(SelectedMember);
                PolicyMembers.RemoveAt(inx);
                PolicyMembers.Insert(inx, selMember);
                var members = PolicyMembers.ToList();
                PolicyMembers = new ObservableCollection<PatientPrivateInsurer>(members);
            }
            
            Validate();            
            // Closes the panel, moves focus back to the main form and lets a new add start.
            IsAddNewPolicyMember = null;
            ShowAddPolicyMember = SetSecondaryFocus = false;
            CanEditPolicyMembers = SetDefaultFocus = true;
        }

        /// <summary>
        /// Closes the panel without copying MemberViewModel back, so SelectedMember and CrudManager
        /// are unchanged. A member that was being added was never placed in PolicyMembers and is
        /// dropped with the selection.
        /// </summary>
        private void OnCancelPolicyMember()
        {
            SelectedMember = null;
            ShowAddPolicyMember = false;
            Validate();
            IsAddNewPolicyMember = null;
            SetSecondaryFocus = false;
            CanEditPolicyMembers = SetDefaultFocus = true;
        }

        /// <summary>
        /// Only members with the Transient flag set can be removed; other members can only be
        /// inactivated.
        /// </summary>
        private static bool CanRemovePolicyMember(PatientPrivateInsurer member)
        {
            return (member != null && member.Transient);
        }

        /// <summary>
        /// Removal happens only after the user confirms. The callback then drops the member from
        /// CrudManager's pending changes, matched with PolicyMemberRemoveCriteria, and from
        /// PolicyMembers.
        /// </summary>
        private void OnRemovePolicyMember(PatientPrivateInsurer member)
        {
            string message = "Clicking OK will {0} this policy member.";
            ConfirmationRequest.Raise(new Confirmation
            {
                Title = "Confirm Remove",
                Content = String.Format(message, "remove")
            }, (conf =>
            {
                if (!conf.Confirmed) return;

                CrudManager.RemoveModel(member, PolicyMemberRemoveCriteria);
                PolicyMembers.Remove(member);
                Validate();
                IsAddNewPolicyMember = null;
                SetSecondaryFocus = false;
                SetDefaultFocus = true;
            }));
        }
        
        /// <summary>
        /// Inactivation is offered for members whose Active flag is set.
        /// </summary>
        private static bool CanInactivatePolicyMember(PatientPrivateInsurer member)
        {
            return (member != null && member.Active);
        }

        /// <summary>
        /// After confirmation, the member's eligibility is closed by making its end date equal to
        /// its start date, so it covers that single day at most. The change is recorded in
        /// CrudManager and sent on the next save. Like OnEditPolicyMember, this acts on
        /// SelectedMember, not on the parameter.
        /// </summary>
        private void OnInactivatePolicyMember(PatientPrivateInsurer member)
        {
            string message = "Clicking OK will {0} this policy member.";
            ConfirmationRequest.Raise(new Confirmation
            {
                Title = "Confirm Inactivate",
                Content = String.Format(message, "inactivate")
            }, (conf =>
            {
                if (!conf.Confirmed) return;

                SelectedMember.EligibilityEndDate = SelectedMember.EligibilityStartDate;

                // The UpdatedModels check keeps a member that is already marked updated from being
                // registered twice.
                if (!CrudManager.UpdatedModels.Contains(SelectedMember))
                {
                    CrudManager.AddOrUpdateModel(SelectedMember);
                }
                
                // The same remove, reinsert and copy sequence as in OnSaveMemberCommand, so the
                // grid redraws the changed dates. SelectedMember must be in the list, or RemoveAt
                // throws.
                var selMember = SelectedMember;
                var inx = PolicyMembers.IndexOf(SelectedMember);
                PolicyMembers.RemoveAt(inx);
                PolicyMembers.Insert(inx, selMember);
                var members = PolicyMembers.ToList();
                PolicyMembers = new ObservableCollection<PatientPrivateInsurer>(members);
                Validate();
                IsAddNewPolicyMember = null;
                SetSecondaryFocus = false;
                SetDefaultFocus = true;
            }));
        }

        /// <summary>
        /// Two policy members count as the same when their insured names are equal and their
        /// eligibility start dates fall on the same day, with time of day ignored. Any argument
        /// that is not a PatientPrivateInsurer never matches.
        /// </summary>
        static private bool PolicyMemberRemoveCriteria(Model<string> added, Model<string> model)
        {
            var privateInsAdded = added as PatientPrivateInsurer;
            var privateIns = model as PatientPrivateInsurer;
            if (privateInsAdded != null && privateIns != null)
            {
                return (privateInsAdded.InsuredName.Equals(privateIns.InsuredName)
                        && privateInsAdded.EligibilityStartDate.Date.Equals(privateIns.EligibilityStartDate.Date));
            }
            return false;
        }

        /// <summary>
        /// After confirmation, the holder's expiration is set to its effective date. Every member
        /// gets an end date equal to its start date and is registered in CrudManager unless it is
        /// already updated. The collection is then replaced so the grid refreshes. Nothing is sent
        /// until the default command saves.
        /// </summary>
        private void OnInactivate()
        {
            string message = "Are you sure you want to inactivate the policy holder? Inactivating the policy holder will also inactivate all of the policy members";

            ConfirmationRequest.Raise(new Confirmation {Title = "Inactivate Policy Holder", Content = message}, (conf =>
            {
                if (!conf.Confirmed) return;

                // A null EffectiveDate clears the expiration as well, and the ExpirationDate
                // setter reruns validation.
                ExpirationDate = EffectiveDate;
                List<PatientPrivateInsurer> members = new List<PatientPrivateInsurer>();

                foreach (var member in PolicyMembers)
                {
                    member.EligibilityEndDate = member.EligibilityStartDate;
                    if (!CrudManager.UpdatedModels.Contains(member))
                    {
                        CrudManager.AddOrUpdateModel(member);    
                    }                    
                    members.Add(member);
                }

                PolicyMembers = new ObservableCollection<PatientPrivateInsurer>(members);

                Validate();
            }));
        }

        /// <summary>
        /// Loads the screen's data, and the PolicyHolderId parameter picks the mode. When it is
        /// empty (add mode), only the insurer is loaded and the top-level patient search is shown.
        /// Otherwise the holder and its members are loaded and member adding is enabled. In both
        /// modes, coverage types load in parallel, and CompleteInitialize is called when both the
        /// coverage load and the CombineLatest load have completed.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // IsBusy stays set until CompleteInitialize, which waits for both loads to complete.
            IsBusy = true;
            PolicyHolderId = navigationContext.Parameters["PolicyHolderId"];
            SetDefaultFocus = false;
            CanEditPolicyMembers = false;
            // Computed before any load starts and captured by every completion callback. It is
            // true in add mode, so focus later goes to the main form's default field, while edit
            // mode gets secondary focus.
            var defaultFocusFlag = string.IsNullOrEmpty(PolicyHolderId);
            DataQueryService.GetDataItems<CoverageType>("CoverageType", "Search", AddInsurerId).Buffered(500)
                .Subscribe((x) =>
                {
                    // Each delivery replaces the whole list rather than adding to it.
                    CoverageTypes = x.ToList();
                }, () =>
                {
                    coverageTypeComplete = true;
                    if (!mainCallComplete)
                    {
                        return;
                    }
                    CompleteInitialize(defaultFocusFlag);
                });
            if (!string.IsNullOrEmpty(PolicyHolderId))
            {
                PolicyMembers.Clear();
                CanEditPolicyMembers = true;
                // Member rows are appended as they arrive. This query has no completion handler,
                // so CompleteInitialize does not wait for it.
                DataQueryService.GetDataItems<PatientPrivateInsurer>("PolicyMember", PolicyHolderId).Buffered(500)
                    .Subscribe((x) =>
                    {
                        PolicyMembers.AddRange(x);
                    });
                var policyHolderObs = DataQueryService.GetDataItem<PolicyHolder>("PolicyHolder", PolicyHolderId, true, 5);
                // CombineLatest emits only after all five sources have produced a value, and again
                // whenever any of them produces another. This handler can therefore run more than
                // once and reapply PolicyHolder. It completes only when all five sources complete.
                Ref.HoldersEmploymentStatus
                    .CombineLatest(Ref.Sex, Ref.State, Ref.Relationship, policyHolderObs,
                        (list1, list2, list3, list4, holder) => new List<object> { list1, list2, list3, list4, holder })
                    .Subscribe((xlist) =>
                    {
                        // The positions in xlist follow the argument order of the selector above,
                        // and these casts depend on that order.
                        EmploymentStatusList = (List<ReferenceData>)xlist[0];
                        GenderList = (List<ReferenceData>)xlist[1];
                        StateList = (List<ReferenceData>)xlist[2];
                        RelationshipList = (List<ReferenceData>)xlist[3];
                        PolicyHolder = (PolicyHolder)xlist[4];
                    }, () =>
                    {
                        mainCallComplete = true;
                        if (!coverageTypeComplete)
                        {
                            return;
                        }
                        CompleteInitialize(defaultFocusFlag);
                    });
                // Returning here keeps the add-mode branch below from also running.
                return;
            }
        
            IsTopLevelPatientSearchVisible = true;
            // In add mode the insurer comes from AddInsurerId, the same id the coverage-type query
            // uses.
            var insurerObs = DataQueryService.GetDataItem<Insurer>("Insurer", AddInsurerId);
            Ref.HoldersEmploymentStatus
                .CombineLatest(Ref.Sex, Ref.State, Ref.Relationship, insurerObs,
                (list1, list2, list3, list4, insurer) => new List<object> { list1, list2, list3, list4, insurer })
                .Subscribe((xlist) =>
                {
                    EmploymentStatusList = (List<ReferenceData>)xlist[0];
                    GenderList = (List<ReferenceData>)xlist[1];
                    StateList = (List<ReferenceData>)xlist[2];
                    RelationshipList = (List<ReferenceData>)xlist[3];
                    Insurer = (Insurer)xlist[4];
                }, () =>
                {
                    mainCallComplete = true;
                    if (!coverageTypeComplete)
                    {
                        return;
                    }
                    CompleteInitialize(defaultFocusFlag);
                });
        }
        
        /// <summary>
        /// Reports whether the values UpdatePolicyMembers copies onto every member changed since
        /// load: the coverage type or the policy number. A non-empty old number is trimmed before
        /// comparing, so " P1 " loaded and "P1" now count as unchanged; the current number is not
        /// trimmed. An empty old number is compared as is, so null against "" counts as a change.
        /// </summary>
        private bool IsPolicyHolderDirty()
        {
            return (OldCoverageTypeId != CoverageTypeId || (!string.IsNullOrEmpty(OldPolicyNumber)
               ? OldPolicyNumber.Trim() != PolicyNumber
               : OldPolicyNumber != PolicyNumber));
        }
        
        /// <summary>
        /// Baselines written by the PolicyHolder setter and read only by IsPolicyHolderDirty.
        /// </summary>
        protected string OldPolicyNumber { get; set; }
        protected long? OldCoverageTypeId { get; set; }
        /// <summary>
        /// Saves the screen. An unchanged screen just closes, and a failed validation stops here.
        /// In add mode the batch is a single AddPolicyHolder. In edit mode it is a
        /// ChangePolicyHolder followed by one message per added member and one per updated member,
        /// and the batch is sent as one call.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!IsDirty)
            {
                KeepAlive = false;
                GoBack();
                return;
            }
            
            if (!Validate())
            {
                return;
            }

            IsBusy = true;
           
            
            Messages = new List<IMessage>();
            if (string.IsNullOrEmpty(PolicyHolderId))
            {
                var message = new AddPolicyHolder();
                Mapper.Map(this, message);
                Messages.Add(message);
            }
            else
            {
                var message = new ChangePolicyHolder();
                Mapper.Map(this, message);
                Messages.Add(message);
                // When the policy number or coverage changed, every untracked member is registered
                // as updated first, so the update loop below sends it with the new values. This
                // call must stay ahead of both loops.
                if (IsPolicyHolderDirty())
                {
                    UpdatePolicyMembers();
                }            
                
                foreach (var added in CrudManager.AddedModels)
                {
                    var addPolicyMemberMessage = new AddPolicyMemberToPrivateInsurance();
                    var member = added as PatientPrivateInsurer;
                    if (member != null)
                    {
                        // The member gets the current insurer before mapping. Coverage, policy
                        // number and holder id are set after the map, so the holder's values
                        // override whatever the member carried.
                        member.Insurer = Insurer;
                        Mapper.Map(member, addPolicyMemberMessage);
                        addPolicyMemberMessage.CoverageId = CoverageTypeId;
                        addPolicyMemberMessage.PolicyNumber = PolicyNumber;
                        addPolicyMemberMessage.PolicyHolderId = PolicyHolderId;
                        Messages.Add(addPolicyMemberMessage);
                    }
                }

                foreach (var updated in CrudManager.UpdatedModels)
                {
                    var changePolicyMemberMessage = new ChangePrivateInsurancePolicyMember();
                    var member = updated as PatientPrivateInsurer;
                    if (member != null)
                    {
                        // Each update message takes the holder's current coverage and policy
                        // number, set after the map so they override the member's own values.
                        changePolicyMemberMessage.PrivateInsuranceId = member.ID;
                        Mapper.Map(member, changePolicyMemberMessage);
                        changePolicyMemberMessage.CoverageId = CoverageTypeId;
                        changePolicyMemberMessage.PolicyNumber = PolicyNumber;
                        Messages.Add(changePolicyMemberMessage);
                    }
                }
            }
            
            // Only res[0], the response to the holder message, is checked; the responses to member
            // messages do not change the outcome shown.
            MessageService.Execute(Messages.ToArray()).Subscribe((res) =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // After an add, the private insurance edit view opens for the new holder, with
                    // the returned entity id and the insurer id in the query.
                    if (string.IsNullOrEmpty(PolicyHolderId))
                    {
                        KeepAlive = false;
                        var query = new UriQuery();
                        query.Add("PolicyHolderId", res[0].EntityId);
                        query.Add("InsurerId", AddInsurerId);
                        PatientWorkspaceService.OpenPatientUseCase(PatientId, "PrivateInsuranceEditView", query);
                    }
                    else
                    {
                        // After an edit, a change event is published for each non-null member. It
                        // uses the loaded patient's ID when present and PatientKey otherwise.
                        foreach (var t in PolicyMembers)
                        {
                            if (t != null)
                            {
                                if (t.Patient != null)
                                {
                                    EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(t.Patient.ID, AlternateResourceData.Private));
                                }
                                else
                                {
                                    EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(t.PatientKey, AlternateResourceData.Private));
                                }
                            }
                        }
                        
                        KeepAlive = false;
                        GoBack();
                    }                    
                }
                else
                {
                    // The error text is looked up in the module's error resources, keyed by the
                    // response code.
                    this.RaiseErrorNotification("Policy Holder", Resources.PatientInsuranceErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                // Busy is cleared and the completion observer is signalled for success and failure
                // alike.
                IsBusy = false;
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        /// <summary>
        /// Gives each member that CrudManager does not yet track the holder's current coverage
        /// type, policy number and patient key, and registers it as changed. A null CoverageTypeId
        /// leaves the member's coverage as it was.
        /// </summary>
        private void UpdatePolicyMembers()
        {
            foreach (var mem in PolicyMembers)
            {
                if (!CrudManager.AddedModels.Contains(mem) && !CrudManager.UpdatedModels.Contains(mem))
                {
                    if (CoverageTypeId.HasValue)
                    {
                        mem.Coverage = new CoverageType {ID = CoverageTypeId.Value};
                    }
                    mem.PolicyNumber = PolicyNumber;
                    // PatientId is only the fallback; a member with an ID gets its key from that
                    // ID just below.
                    mem.PatientKey = PatientId;
                    if (!string.IsNullOrEmpty(mem.ID))
                    {
                        // The patient key is the member id up to the first '-'. For example, an id
                        // "1234-5" gives the key "1234"; an id with no '-' is used whole.
                        int dashIndex = mem.ID.IndexOf('-');
                        mem.PatientKey = dashIndex < 0 ? mem.ID : mem.ID.Remove(dashIndex);
                    }
                    // Registering here is what makes ExecuteDefaultCommand's update loop send
                    // these members.
                    CrudManager.AddOrUpdateModel(mem);
                }
            }
        }

        /// <summary>
        /// Leaves at once when nothing changed. Otherwise the user must confirm before unsaved
        /// edits are discarded by navigating back.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if (!IsDirty)
            {
                KeepAlive = false;
                GoBack();
                return;
            }
            ConfirmationRequest.Raise(ConfirmationItem,
                                      conf =>
                                      {
                                          if (!conf.Confirmed) return;

                                          KeepAlive = false;
                                          GoBack();
                                      });
        }

        protected override void AddSiteValidationRules()
        {            
            // Keeps only the mandatory-field entries whose site file name is "POLICY HOLDER" and
            // hands them to the validator. The constructor created that validator as a
            // PolicyHolderEditViewModelValidator, and the cast relies on it.
            var fileSites = MandatoryFields.Where(file => file.SiteRequiredFileName.Equals("POLICY HOLDER"));
            ((PolicyHolderEditViewModelValidator) Validator).AddRequiredRules(fileSites, this);
        }
        
       #endregion

        /// <summary>
        /// Describes how to return to this screen. The query carries InsurerId when an insurer is
        /// loaded and PolicyHolderId only in edit mode, so reopening it through Initialize lands in
        /// the same mode. The title switches between add and edit.
        /// </summary>
        protected override PendingTaskNavigationItem PendingTaskItem
        {
            get
            {
                string displayName = "Edit Policy Holder";
                var query = new UriQuery();
                if (Insurer != null)
                {
                    query.Add("InsurerId", Insurer.ID.ToString());    
                }
                if (string.IsNullOrEmpty(PolicyHolderId))
                {
                    displayName = "Add Policy Holder";
                }
                else
                {
                    query.Add("PolicyHolderId", PolicyHolderId);
                }
                return new PendingTaskNavigationItem
                    {            
                        Subject = displayName,
                        Context = "PatientWorkspace",
                        DisplayName = displayName,
                        NavigationView = "PolicyHolderEditView",
                        Query = query
                    };
            }
        }

        /// <summary>
        /// Checks the patient chosen in the member panel's search. A patient not registered at the
        /// current division is rejected, and the panel's member is cleared when the message is
        /// closed. An accepted patient needs no further work here.
        /// </summary>
        private void OnPolicyMemberSelected(PatientSearch patientSearch)
        {
            if (patientSearch == null)
            {
                return;
            }

            // RecordIsActive is checked against the current division's ID, passed as a string.
            if (patientSearch.RecordIsActive(AppContext.CurrentDivision.ID.ToString()) == false)
            {
                ErrorNotificationRequest.Raise(new Confirmation
                {
                    Title = "Patient does not have HRN",
                    Content = "The selected patient is not registered at the division you are currently logged into."
                }, conf =>
                {
                    MemberViewModel.Member = null;
                });
                return;
            }            
        }
        
        // The PatientSelectedCommand
        private void SetPolicyHolderAsPatient(PatientSearch patObj)
        {
            // Fills the holder fields from a chosen patient, after the same division check as
            // OnPolicyMemberSelected. Name, sex and date of birth come from the search result at
            // once. Phone and address arrive from the demographics query, and IsBusy is cleared
            // only when that query completes.
            if (patObj == null)
            {
                return;
            }

            if (patObj.RecordIsActive(AppContext.CurrentDivision.ID.ToString()) == false)
            {
                ErrorNotificationRequest.Raise(new Confirmation
                {
                    Title = "Patient does not have HRN",
                    Content = "The selected patient is not registered at the division you are currently logged into."
                }, conf =>
                {
                    // A rejected patient is cleared from the selection only after the user closes
                    // the error message.
                    SelectedPolicyHolderPatient = null;
                });
                return;
            }

            IsBusy = true;
            PolicyHolderName = patObj.ActualName;
            SexId = patObj.SexId;
            DateOfBirth = patObj.DateOfBirth;
            DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", patObj.ID)
                .Subscribe(
                p =>
                    {
                        HolderPhoneNumber = p.Address.ResidencePhone;
                        Street = p.Address.StreetLine1;
                        City = p.Address.City;
                        // A missing state leaves StateId as it was rather than clearing it.
                        if (p.Address.State != null)
                        {
                            StateId = p.Address.State.Id;
                        }                        
                        Zip = p.Address.ZipCode;
                    },
                () =>
                    {
                        IsBusy = false;
                    });
        }

        /// <summary>
        /// Formats "City, STATE Zip": city "Town", state code "ST" and zip "12345" give "Town, ST
        /// 12345". An insurer without a state yields an empty string even when city and zip are
        /// set.
        /// </summary>
        private static String BuildInsurerAddress(Insurer insurer)
        {
            if (insurer == null || insurer.State == null)
            {
                return string.Empty;
            }
            return insurer.City + ", " + insurer.State.Code + " " + insurer.Zip;
        }

        /// <summary>
        /// Called after both loads in Initialize complete. Dirty tracking starts only now, so the
        /// loaded values are already in place, and exactly one of the two focus flags is set,
        /// chosen by mode.
        /// </summary>
        private void CompleteInitialize(bool defaultFocusFlag)
        {
            IsBusy = false;
            BeginDirtyTracking();
            SetSecondaryFocus = !defaultFocusFlag;
            SetDefaultFocus = defaultFocusFlag;
        }

        /// <summary>
        /// Each data property below reruns Validate on every assignment, including the assignments
        /// made by the map in the PolicyHolder setter and in SetPolicyHolderAsPatient.
        /// </summary>
        private string messageId;
        public string MessageId
        {
            get { return messageId; }
            set
            {
                messageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }

        /// <summary>
        /// An empty or null value means add mode wherever it is read: Initialize,
        /// ExecuteDefaultCommand, PendingTaskItem and CanEditPolicyMember.
        /// </summary>
        private string policyHolderId;
        public string PolicyHolderId
        {
            get { return policyHolderId; }
            set
            {
                policyHolderId = value;
                RaisePropertyChanged(() => PolicyHolderId);
                Validate();
            }
        }

        private string policyHolderName;
        public string PolicyHolderName
        {
            get { return policyHolderName; }
            set
            {
                policyHolderName = value;
                RaisePropertyChanged(() => PolicyHolderName);
                Validate();
            }
        }

        private long? insurerId;
        public long? InsurerId
        {
            get { return insurerId; }
            set
            {
                insurerId = value;
                RaisePropertyChanged(() => InsurerId);
                Validate();
            }
        }

        private string policyNumber;
        public string PolicyNumber
        {
            get { return policyNumber; }
            set
            {
                policyNumber = value;
                RaisePropertyChanged(() => PolicyNumber);
                Validate();
            }
        }

        private long? coverageTypeId;
        public long? CoverageTypeId
        {
            get { return coverageTypeId; }
            set
            {
                coverageTypeId = value;
                RaisePropertyChanged(() => CoverageTypeId);
                Validate();
            }
        }

        private string groupId;
        public string GroupId
        {
            get { return groupId; }
            set
            {
                groupId = value;
                RaisePropertyChanged(() => GroupId);
                Validate();
            }
        }

        private string sexId;
        public string SexId
        {
            get { return sexId; }
            set
            {
                sexId = value;
                RaisePropertyChanged(() => SexId);
                Validate();
            }
        }

        private string street;
        public string Street
        {
            get { return street; }
            set
            {
                street = value;
                RaisePropertyChanged(() => Street);
                Validate();
            }
        }

        private string city;
        public string City
        {
            get { return city; }
            set
            {
                city = value;
                RaisePropertyChanged(() => City);
                Validate();
            }
        }

        private string stateId;
        public string StateId
        {
            get { return stateId; }
            set
            {
                stateId = value;
                RaisePropertyChanged(() => StateId);
                Validate();
            }
        }

        private string zip;
        public string Zip
        {
            get { return zip; }
            set
            {
                zip = value;
                RaisePropertyChanged(() => Zip);
                Validate();
            }
        }

        private string holderPhoneNumber;
        public string HolderPhoneNumber
        {
            get { return holderPhoneNumber; }
            set
            {
                holderPhoneNumber = value;
                RaisePropertyChanged(() => HolderPhoneNumber);
                Validate();
            }
        }

        private string employmentStatusId;
        public string EmploymentStatusId
        {
            get { return employmentStatusId; }
            set
            {
                employmentStatusId = value;
                RaisePropertyChanged(() => EmploymentStatusId);
                Validate();
            }
        }

        private string employerId;
        public string EmployerId
        {
            get { return employerId; }
            set
            {
                employerId = value;
                RaisePropertyChanged(() => EmployerId);
                Validate();
            }
        }

        /// <summary>
        /// EffectiveDate and ExpirationDate also seed a new member's eligibility dates in
        /// OnAddPolicyMember, and OnInactivate copies the first into the second.
        /// </summary>
        private DateTime? effectiveDate;
        public DateTime? EffectiveDate
        {
            get { return effectiveDate; }
            set
            {
                effectiveDate = value;
                RaisePropertyChanged(() => EffectiveDate);
                Validate();
            }
        }

        private DateTime? expirationDate;
        public DateTime? ExpirationDate
        {
            get { return expirationDate; }
            set
            {
                expirationDate = value;
                RaisePropertyChanged(() => ExpirationDate);
                Validate();
            }
        }

        private DateTime? dateOfBirth;
        public DateTime? DateOfBirth
        {
            get { return dateOfBirth; }
            set
            {
                dateOfBirth = value;
                RaisePropertyChanged(() => DateOfBirth);
                Validate();
            }
        }

        private string cardName;
        public string CardName
        {
            get { return cardName; }
            set
            {
                cardName = value;
                RaisePropertyChanged(() => CardName);
                Validate();
            }
        }

        /// <summary>
        /// Patients whose name, HRN or SSN match the text (Patients/Search): the holder when the holder is a patient.
        /// </summary>
        private void OnPolicyHolderPatientSearch(AutoCompleteSearchCommandArgs args)
        {
            // The text is taken from the arguments, and matches fill
            // PolicyHolderPatientSearchResults for the top-level holder search.
            SearchResults.Fill(DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", SearchResults.Text(args)), args, PolicyHolderPatientSearchResults);
        }

        /// <summary>
        /// Employers whose name or abbreviation match the text (Employer/Search).
        /// </summary>
        private void OnEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            // Matches fill EmployerResults; picking one sets SelectedEmployer, which reruns
            // validation.
            SearchResults.Fill(DataQueryService.GetDataItems<Employer>("Employer", "Search", SearchResults.Text(args)), args, EmployerResults);
        }

        /// <summary>
        /// Group plans whose name or number contain the text (EmployerGroupInsurance/Search).
        /// </summary>
        private void OnEmployerGroupSearch(AutoCompleteSearchCommandArgs args)
        {
            // Matches fill EmployerGroupResults, which are kept apart from the employer list.
            SearchResults.Fill(DataQueryService.GetDataItems<EmployerGroupInsurance>("EmployerGroupInsurance", "Search", SearchResults.Text(args)), args, EmployerGroupResults);
        }

        /// <summary>
        /// Patients to add as members of the policy (Patients/Search).
        /// </summary>
        private void OnSearchPatient(AutoCompleteSearchCommandArgs args)
        {
            // The same patient query as OnPolicyHolderPatientSearch, but the results go to
            // PatientSearchResults for the member panel.
            SearchResults.Fill(DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", SearchResults.Text(args)), args, PatientSearchResults);
        }
    }
}
