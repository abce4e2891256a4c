/*
 * Backs the screen for creating or editing a patient's private insurance. It loads either an
 * existing insurance record or an insurer with an optional policy holder, and every form field
 * revalidates whenever it changes. Initialize starts a coverage-type load alongside one of three
 * combined reference-data loads. Two completion flags let whichever load finishes second end the
 * busy state and start dirty tracking. Choosing a policy holder, from search or by turning the
 * patient into one, goes through the PolicyHolder setter, which copies the holder's policy number
 * and coverage id into the form. ExecuteDefaultCommand picks one message type from whether an
 * insurance id exists and whether the holder's ID is zero, sends it, and resets the patient
 * workspace on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;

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

using Telerik.Windows.Controls;

using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
   /// <summary>
   /// Exported through MEF with a NonShared creation policy, so every import gets its own instance
   /// and the load flags, search results and form values below belong to one editing screen only.
   /// </summary>
   [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PrivateInsuranceEditViewModel : InsuranceViewModelBase
    {
        /// <summary>
        /// Backing fields for the form values; AutoMapper fills the matching public properties from
        /// a loaded PatientPrivateInsurer and reads them back into outgoing messages, under
        /// whatever maps are configured.
        /// </summary>
        private string _MessageId;
        private string _PrivateInsuranceId;
        private long? _InsurerId;
        private string _RelationshipToInsuredId;
        private DateTime _EligibilityStartDate;
        private DateTime? _EligibilityEndDate;
        private string _InsuredName;
        private string _PolicyHolderId;
        private string _PrimaryCareProvider;
        private bool _CardOnFile;
        private DateTime? _CardFilingDate;
        private string _MemberNumber;
        private string _PersonCode;
        private long? _CoverageId;
        private string _PolicyNumber;

        #region properties

        /// <summary>
        /// Every form property setter below follows the same pattern: it stores the value, raises
        /// change notification and reruns Validate, even when the new value equals the old one, so
        /// a mapping that sets several properties validates once per property.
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

        public string PrivateInsuranceId
        {
            get { return _PrivateInsuranceId; }
            set
            {
                _PrivateInsuranceId = value;
                RaisePropertyChanged(() => PrivateInsuranceId);
                Validate();
            }
        }

        public long? InsurerId
        {
            get { return _InsurerId; }
            set
            {
                _InsurerId = value;
                RaisePropertyChanged(() => InsurerId);
                Validate();
            }
        }
        public string RelationshipToInsuredId
        {
            get { return _RelationshipToInsuredId; }
            set
            {
                _RelationshipToInsuredId = value;
                RaisePropertyChanged(() => RelationshipToInsuredId);
                Validate();
            }
        }
        /// <summary>
        /// Non-nullable, so until a value is mapped or entered it holds DateTime.MinValue, unlike
        /// the nullable end date.
        /// </summary>
        public DateTime EligibilityStartDate
        {
            get { return _EligibilityStartDate; }
            set
            {
                _EligibilityStartDate = value;
                RaisePropertyChanged(() => EligibilityStartDate);
                Validate();
            }
        }
        /// <summary>
        /// OnInactivate sets this to EligibilityStartDate, and the PrivateInsurance setter takes it
        /// from the policy holder's ExpirationDate, overriding any mapped value.
        /// </summary>
        public DateTime? EligibilityEndDate
        {
            get { return _EligibilityEndDate; }
            set
            {
                _EligibilityEndDate = value;
                RaisePropertyChanged(() => EligibilityEndDate);
                Validate();
            }
        }
        public string InsuredName
        {
            get { return _InsuredName; }
            set
            {
                _InsuredName = value;
                RaisePropertyChanged(() => InsuredName);
                Validate();
            }
        }
        /// <summary>
        /// Filled from the PolicyHolderId navigation parameter in Initialize, where a non-empty
        /// value selects the holder load path when there is no InsuranceId.
        /// </summary>
        public string PolicyHolderId
        {
            get { return _PolicyHolderId; }
            set
            {
                _PolicyHolderId = value;
                RaisePropertyChanged(() => PolicyHolderId);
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
        public bool CardOnFile
        {
            get { return _CardOnFile; }
            set
            {
                _CardOnFile = value;
                RaisePropertyChanged(() => CardOnFile);
                Validate();
            }
        }
        public DateTime? CardFilingDate
        {
            get { return _CardFilingDate; }
            set
            {
                _CardFilingDate = value;
                RaisePropertyChanged(() => CardFilingDate);
                Validate();
            }
        }
        public string MemberNumber
        {
            get { return _MemberNumber; }
            set
            {
                _MemberNumber = value;
                RaisePropertyChanged(() => MemberNumber);
                Validate();
            }
        }
        public string PersonCode
        {
            get { return _PersonCode; }
            set
            {
                _PersonCode = value;
                RaisePropertyChanged(() => PersonCode);
                Validate();
            }
        }
        /// <summary>
        /// Set by the PolicyHolder setter from the holder's coverage type, and cleared when the
        /// selected holder has none.
        /// </summary>
        public long? CoverageId
        {
            get { return _CoverageId; }
            set
            {
                _CoverageId = value;
                RaisePropertyChanged(() => CoverageId);
                Validate();
            }
        }
        public string PolicyNumber
        {
            get { return _PolicyNumber; }
            set
            {
                _PolicyNumber = value;
                RaisePropertyChanged(() => PolicyNumber);
                Validate();
            }
        }

        /// <summary>
        /// Rebuilt as a fresh list on each save that gets past the dirty check, and holds exactly
        /// one message when it is sent.
        /// </summary>
        public List<IMessage> Messages { get; set; }
        /// <summary>
        /// These date bounds are computed once at construction; MaxEligibilityDate is two years
        /// after the day the view model was created.
        /// </summary>
        public DateTime TodayDate { get; set; }
        public DateTime MinEligibilityDate { get; set; }
        public DateTime MaxEligibilityDate { get; set; }
        public DateTime MinDate { get; set; }

        #endregion

        /// <summary>
        /// Installs the validator first because AddSiteValidationRules casts Validator to
        /// PrivateInsuranceEditViewModelValidator. Both load-completion flags start false so
        /// Initialize can tell which of its parallel loads finishes last. The result collections
        /// are created here so the search handlers can Clear and AddRange on them without null
        /// checks.
        /// </summary>
        public PrivateInsuranceEditViewModel()
        {
            Validator = new PrivateInsuranceEditViewModelValidator();
            MinDate = new DateTime(1870, 12, 31);
            TodayDate = DateTime.Today;
            MinEligibilityDate = DateTime.Parse("1/1/1960");
            MaxEligibilityDate = DateTime.Today.AddYears(2);
            IsPolicyHolderEnabled = true;
            IsNewPrivateInsurance = false;
            PatientIsPolicyHolder = false;
            coverageTypeComplete = false;
            mainCallComplete = false;


            AddPatientAsPolicyHolderCommand = new DelegateCommand(OnAddPatientAsPolicyHolder);
            PolicyHolderSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPolicyHolderSearch);
            EmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnEmployerSearch);
            EmployerGroupSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnEmployerGroupSearch);
            EditPolicyHolderCommand = new DelegateCommand<PolicyHolder>(OnEditPolicyHolder);
            AddPolicyHolderCommand = new DelegateCommand<string>(OnAddPolicyHolder);
            InactivateCommand = new DelegateCommand(OnInactivate);
            EmployerGroupResults = new ObservableCollection<EmployerGroupInsurance>();
            CoverageTypes = new List<CoverageType>();
            EmployerSearchResults = new ObservableCollection<Employer>();
            PolicyHolderResults = new ObservableCollection<PolicyHolder>();
            
        }

        /// <summary>
        /// Write-only entry point for a loaded PatientPrivateInsurer. AutoMapper copies matching
        /// values onto this view model first, and the explicit assignments after it take
        /// precedence. In particular, the PolicyHolder assignment's setter overwrites PolicyNumber
        /// and CoverageId from the holder, and EligibilityEndDate is then taken from the holder's
        /// ExpirationDate.
        /// </summary>
        public PatientPrivateInsurer PrivateInsurance
        {
            //set the insurer name set as selected item
            set
            {

                Mapper.Map(value, this);

                // Everything below dereferences value, so a null insurance stops after the mapping
                // step.
                if (value == null) return;

                // Keeps the policy number as loaded. Unlike PolicyNumber, it is not changed by
                // later holder selections, which lets IsPolicyHolderDirty compare the stored
                // policy against the current holder.
                InsurancePolicyNumber = value.PolicyNumber;
                if (value.Insurer != null)
                {
                    Insurer = value.Insurer;
                    InsurerAddress = BuildInsurerAddress(value.Insurer);
                }

                if (value.Coverage != null)
                {
                    // Likewise remembers the loaded coverage, which IsPolicyHolderDirty compares
                    // with the current holder's coverage type.
                    SelectedCoverageType = value.Coverage;
                }

                if (value.PolicyHolder != null)
                {
                    PolicyHolder = value.PolicyHolder;
                }

                // Only applied when a holder is present; with no holder the mapped end date stays.
                if (value.PolicyHolder != null)
                    EligibilityEndDate = value.PolicyHolder.ExpirationDate == null ? null : value.PolicyHolder.ExpirationDate;

                
            }
        }

        private Insurer insurer;
        public Insurer Insurer
        {
            get { return insurer; }
            set {
                insurer = value;
                RaisePropertyChanged(() => Insurer);
            }
        }

        private string insurerAddress;
        public string InsurerAddress
        {
            get { return insurerAddress; }
            set
            {
                insurerAddress = value;
                RaisePropertyChanged(() => InsurerAddress);
            }
        }

        /// <summary>
        /// Selecting a holder pulls its policy number and coverage id into the form, and a holder
        /// without a coverage type clears CoverageId. Assigning null keeps the current PolicyNumber
        /// and CoverageId and only notifies and revalidates.
        /// </summary>
        private PolicyHolder policyHolder;
        public PolicyHolder PolicyHolder
        {
            get { return policyHolder; }
            set
            {
                policyHolder = value;

                if (policyHolder != null)
                {
                    PolicyNumber = policyHolder.PolicyNumber;
                    if (policyHolder.CoverageType != null)
                    {
                        CoverageId = policyHolder.CoverageType.ID;
                    }
                    else
                    {
                        CoverageId = null;
                    }
                }

                RaisePropertyChanged(() => PolicyHolder);
                Validate();
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification; within this class they are assigned
        /// only by the PrivateInsurance setter.
        /// </summary>
        public CoverageType SelectedCoverageType{ get; set; }
        public string InsurancePolicyNumber { get; set; }

        #region Public Bookkeeping Methods

        /// <summary>
        /// Reports whether the current holder differs from the values loaded with the insurance.
        /// Coverage types are compared first with the != operator. If they are equal, a non-empty
        /// stored policy number is trimmed before comparing with the holder's, so " AB12 " against
        /// "AB12" counts as unchanged, while a null or empty stored number is compared as is. The
        /// method dereferences policyHolder, so a holder must be set.
        /// </summary>
        private bool IsPolicyHolderDirty()
        {
            return (SelectedCoverageType != policyHolder.CoverageType) ? true : (!string.IsNullOrEmpty(InsurancePolicyNumber))? InsurancePolicyNumber.Trim() != policyHolder.PolicyNumber : InsurancePolicyNumber != policyHolder.PolicyNumber;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Fetches the patient's demographics and turns them into a new, unsaved PolicyHolder.
        /// Name, sex, birth date, employment status and employer come from the patient, while
        /// insurer, eligibility dates, coverage type and policy number come from the current form.
        /// IsBusy is cleared only inside the subscription, so it stays set until the demographics
        /// arrive.
        /// </summary>
        private void OnAddPatientAsPolicyHolder()
        {
            IsBusy = true;
            
            DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId, false,5)
                .Subscribe(p =>
                {

                    // The holder's ID is never assigned, which is what ExecuteDefaultCommand
                    // checks with ID == 0 to send an AddPatientAsPolicyHolder message rather than
                    // a change or add-member message.
                    var holder = new PolicyHolder
                    {
                        PolicyHolderName = p.Name,
                        Sex = p.Sex,
                        DateOfBirth = p.DateOfBirth,
                        InsuranceCompany = Insurer,
                        EffectiveDate = EligibilityStartDate,
                        ExpirationDate = EligibilityEndDate,
                        CoverageType = SelectedCoverageType,
                        PolicyNumber = PolicyNumber,
                        EmploymentStatus = p.EmploymentStatus == null ? null : new HoldersEmploymentStatus { Id = p.EmploymentStatus.Id, Code = p.EmploymentStatus.Code, Name = p.EmploymentStatus.Name },
                        Employer = p.Employer
                    };

                    // Address and phone fields are copied only when the patient has an address;
                    // otherwise they keep their defaults.
                    if (p.Address != null)
                    {
                        holder.City = p.Address.City;
                        holder.State = p.Address.State;
                        holder.Street = p.Address.StreetLine1;
                        holder.Zip = p.Address.ZipCode;
                        holder.HolderPhoneNumber = p.Address.ResidencePhone;
                    }
                    
                    // Going through the PolicyHolder setter copies the policy number back, sets
                    // CoverageId from SelectedCoverageType, and revalidates.
                    PolicyHolder = holder;
                    // Picks the relationship entry whose Code is "18". First needs
                    // RelationshipList to be loaded and to contain such an entry, otherwise it
                    // throws.
                    RelationshipToInsuredId = RelationshipList.Where(x => x.Code == "18").First().Id;
                    PatientIsPolicyHolder = true;
                    IsPolicyHolderEnabled = false;

                    IsBusy = false;
                });
            
        }

        /// <summary>
        /// Opens the PolicyHolderEditView use case for the given holder, passing insurer, holder
        /// and patient ids as query values; nothing happens without both a holder and a selected
        /// insurer.
        /// </summary>
        private void OnEditPolicyHolder(PolicyHolder holder)
        {
            if (holder != null && Insurer != null)
            {
                var p = new UriQuery
                {
                    {"InsurerId", Insurer.ID.ToString()},
                    {"PolicyHolderId", holder.ID.ToString()},
                    {"PatientId", PatientId}
                };

                WorkspaceService.OpenApplicationUseCase("PolicyHolderEditView", p, null);
            }
        }

        /// <summary>
        /// Same navigation without a PolicyHolderId, and again only when an insurer is selected.
        /// </summary>
        private void OnAddPolicyHolder(string policyHolderName)
        {
            if (Insurer != null)
            {

                var p = new UriQuery
                {
                    {"InsurerId", Insurer.ID.ToString()},
                    {"PatientId", PatientId}
                };

                WorkspaceService.OpenApplicationUseCase("PolicyHolderEditView", p, null);
            } 
        }

        public ICommand PolicyHolderSearchCommand { get; set; }

        public ICommand EmployerSearchCommand { get; set; }
        public ICommand EmployerGroupSearchCommand { get; set; }
        public ICommand EditPolicyHolderCommand { get; set; }
        public ICommand AddPolicyHolderCommand { get; set; }
        public ICommand AddPatientAsPolicyHolderCommand { get; set; }
        public ICommand InactivateCommand { get; set; }

        #endregion

        #region Lists and Summary Data
        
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

        /// <summary>
        /// Runs the search text through the PolicyHolder search and keeps only holders whose
        /// insurance company matches the current Insurer, so Insurer and each result's
        /// InsuranceCompany must be non-null. Each delivered batch replaces the previous results
        /// rather than appending to them.
        /// </summary>
        public void OnPolicyHolderSearch(AutoCompleteSearchCommandArgs args)
        {
            DataQueryService
                .GetDataItems<PolicyHolder>("PolicyHolder", "Search", SearchResults.Text(args)).Where(x => x.InsuranceCompany.ID == Insurer.ID)
                .Buffered(500)
                .Subscribe(temp =>
                {
                    PolicyHolderResults.Clear();
                    PolicyHolderResults.AddRange(temp);
                });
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
        /// Unlike the holder search, group results are not filtered by insurer; each batch replaces
        /// EmployerGroupResults.
        /// </summary>
        public void OnEmployerGroupSearch(AutoCompleteSearchCommandArgs args)
        {
            DataQueryService
                .GetDataItems<EmployerGroupInsurance>("EmployerGroupInsurance", "Search", SearchResults.Text(args))
                .Buffered(500)
                .Subscribe(temp =>
                {
                    EmployerGroupResults.Clear();
                    EmployerGroupResults.AddRange(temp);
                });
        }

        private ObservableCollection<Employer> employerSearchResults;
        public ObservableCollection<Employer> EmployerSearchResults
        {
            get { return employerSearchResults; }
            set
            {
                employerSearchResults = value;
                RaisePropertyChanged(() => EmployerSearchResults);
            }
        }

        /// <summary>
        /// Follows the same replace-on-each-batch pattern for employers.
        /// </summary>
        public void OnEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            DataQueryService.GetDataItems<Employer>("Employer", "Search", SearchResults.Text(args))
                .Buffered(500)
                .Subscribe(temp =>
                {
                    EmployerSearchResults.Clear();
                    EmployerSearchResults.AddRange(temp);
                });
        }

        private ObservableCollection<PolicyHolder> policyHolderResults;
        public ObservableCollection<PolicyHolder> PolicyHolderResults
        {
            get { return policyHolderResults; }
            set
            {
                policyHolderResults = value;
                RaisePropertyChanged(() => PolicyHolderResults);
            }
        }

        private bool isPolicyHolderEnabled;
        public bool IsPolicyHolderEnabled
        {
            get { return isPolicyHolderEnabled; }
            set
            {
                isPolicyHolderEnabled = value;
                RaisePropertyChanged(() => IsPolicyHolderEnabled);
            }
        }

        private bool isNewPrivateInsurance;
        public bool IsNewPrivateInsurance
        {
            get { return isNewPrivateInsurance; }
            set
            {
                isNewPrivateInsurance = value;
                RaisePropertyChanged(()=> IsNewPrivateInsurance);
            }
        }

        private bool patientIsPolicyHolder;
        public bool PatientIsPolicyHolder
        {
            get { return patientIsPolicyHolder; }
            set
            {
                patientIsPolicyHolder = value;
                RaisePropertyChanged(() => PatientIsPolicyHolder);
            }
        }
        #endregion

        #region PageLoad
    
        /// <summary>
        /// Completion flags for the two parallel loads in Initialize. Each completion handler sets
        /// its own flag and finishes startup only if the other flag is already set, so
        /// BeginDirtyTracking runs after both the coverage types and the main data have arrived,
        /// whichever ends last.
        /// </summary>
        private bool coverageTypeComplete;
        private bool mainCallComplete;

        /// <summary>
        /// The load path depends on which ids are present. An existing InsuranceId loads the
        /// insurance itself; otherwise a PolicyHolderId from navigation loads that holder plus the
        /// insurer; otherwise only the insurer is loaded. Every path also loads the
        /// employment-status and relationship reference lists together, and runs alongside the
        /// coverage-type search for AddInsurerId.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            // Focus is suppressed until loading finishes, when the completion handlers set
            // SetDefaultFocus back to true.
            SetDefaultFocus = false;


            PolicyHolderId = navigationContext.Parameters["PolicyHolderId"];

            // CoverageTypes is replaced with each delivered batch; the completion handler is one
            // half of the two-flag handshake.
            DataQueryService.GetDataItems<CoverageType>("CoverageType", "Search", AddInsurerId)
                .Buffered(500)
                .Subscribe(x => { CoverageTypes = x.ToList(); }, () =>
                {
                    coverageTypeComplete = true;
                    if (mainCallComplete)
                    {
                        IsBusy = false;
                        BeginDirtyTracking();
                        SetSecondaryFocus = false;
                        SetDefaultFocus = true;

                    }
                });

            if (!string.IsNullOrEmpty(InsuranceId))
            {
                var privateInsurance = DataQueryService.GetDataItem<PatientPrivateInsurer>("PrivateInsurer", InsuranceId, true,5);

                // CombineLatest emits only once every source has produced a value, and the list
                // indexes follow the argument order: 0 employment statuses, 1 relationships, 2 the
                // insurance. Its completion fires after all sources complete.
                Observable.CombineLatest<object>(Ref.HoldersEmploymentStatus, Ref.Relationship, privateInsurance)
                    .Subscribe(xlist =>
                    {
                        EmploymentStatusList = xlist[0] as List<ReferenceData>;
                        RelationshipList = xlist[1] as List<ReferenceData>;
                        // Assigning the insurance last means both reference lists are already set
                        // when the mapping and the holder setter run validation.
                        PrivateInsurance = xlist[2] as PatientPrivateInsurer;
    
                    },
                    () =>
                    {
                        // In this path IsBusy stays set until both loads have completed.
                        mainCallComplete = true;
                        if (coverageTypeComplete)
                        {
                            IsBusy = false;
                            BeginDirtyTracking();
                            SetSecondaryFocus = false;
                            SetDefaultFocus = true;
                        }
                    });
            }
            else if (!string.IsNullOrEmpty(PolicyHolderId))
            {
                var holder =
                    DataQueryService.GetDataItem<PolicyHolder>("PolicyHolder", PolicyHolderId, false, 5);
                var insurer =
                    DataQueryService.GetDataItem<Insurer>("Insurer", AddInsurerId, false, 5);

                Observable.CombineLatest<object>(Ref.HoldersEmploymentStatus, Ref.Relationship, holder, insurer)
                    .Subscribe(xlist =>
                    {
                        EmploymentStatusList = xlist[0] as List<ReferenceData>;
                        RelationshipList = xlist[1] as List<ReferenceData>;
                        PolicyHolder = xlist[2] as PolicyHolder;
                        Insurer = xlist[3] as Insurer;
                        if (Insurer != null)
                        {
                            InsurerAddress = BuildInsurerAddress(Insurer);
                        }
                        // Marks the screen as creating a new insurance; ExecuteDefaultCommand
                        // separately relies on InsuranceId being empty to choose the new-insurance
                        // messages.
                        IsNewPrivateInsurance = true;
                    },
                    () =>
                    {
                        // Here IsBusy is cleared as soon as the main load completes, while dirty
                        // tracking and focus still wait for the coverage types.
                        IsBusy = false;
                        mainCallComplete = true;
                        if (coverageTypeComplete)
                        {
                            BeginDirtyTracking();
                            SetSecondaryFocus = false;
                            SetDefaultFocus = true;
                        }
                    });

            }
            else
            {
                // Same as the previous path without a preselected holder, so PolicyHolder stays
                // null until the user picks or creates one.
                var insurer =
                    DataQueryService.GetDataItem<Insurer>("Insurer", AddInsurerId, false, 5);

                Observable.CombineLatest<object>(Ref.HoldersEmploymentStatus, Ref.Relationship, insurer)
                    .Subscribe(xlist =>
                    {
                        EmploymentStatusList = xlist[0] as List<ReferenceData>;
                        RelationshipList = xlist[1] as List<ReferenceData>;
                        Insurer = xlist[2] as Insurer;
                        if (Insurer != null)
                        {
                            InsurerAddress = BuildInsurerAddress(Insurer);
                        }
                        IsNewPrivateInsurance = true;
                    },
                    () =>
                    {
                        IsBusy = false;
                        mainCallComplete = true;
                        if (coverageTypeComplete)
                        {
                            BeginDirtyTracking();
                            SetSecondaryFocus = false;
                            SetDefaultFocus = true;
                        }
                    });
            }
        }

        #endregion

        #region ExecuteDefaultCommand

        /// <summary>
        /// Save flow: validation must pass, and a form with neither IsDirty nor a changed holder
        /// just closes the workspace without sending anything. Otherwise exactly one message is
        /// built. Existing insurance with a holder ID of 0 sends AddPatientAsPolicyHolder; with a
        /// saved holder it sends ChangePrivateInsurancePolicyMember. New insurance with ID 0 sends
        /// AddPatientAsPolicyHolder; with a saved holder it sends
        /// AddPolicyMemberToPrivateInsurance. PolicyHolder must be non-null, since both the dirty
        /// check and the branches read it.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
            {
                return;
            }
            //Do nothing if things are not dirty, abort and close out
            if (!IsDirty && !IsPolicyHolderDirty())
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            Messages = new List<IMessage>();

            //We are editing an existing record
            if (!string.IsNullOrEmpty(InsuranceId))
            {
                //Existing Private Insurance - Adding a new policy holder
                if (PolicyHolder.ID == 0)
                {
                    var addPolicyHolder = new AddPatientAsPolicyHolder();
                    Mapper.Map(this, addPolicyHolder);
                    Messages.Add(addPolicyHolder);
                }
                else //Existing Private Insurance - changing an existing policy holder
                {
                    var changePolicy = new ChangePrivateInsurancePolicyMember();
                    Mapper.Map(this, changePolicy);
                    Messages.Add(changePolicy);
                }

            }
            else if (PolicyHolder.ID == 0)
            {
                //New Private Insurance - Adding a new policy holder
                var addPolicyHolder = new AddPatientAsPolicyHolder();
                Mapper.Map(this, addPolicyHolder);
                Messages.Add(addPolicyHolder);
            }
            else 
            {
                //New Private Insurance - Adding an existing policy holder
                var addPolicyMemeber = new AddPolicyMemberToPrivateInsurance();
                Mapper.Map(this, addPolicyMemeber);
                Messages.Add(addPolicyMemeber);
            }

            // Only the first response is inspected, matching the single message sent. On success
            // the private alternate-resource change is published for the patient and the workspace
            // is reset. On failure the response code is used as a resource key into
            // PatientInsuranceErrorStrings to build the error shown. Either way
            // DefaultCommandCompletedObserver is completed.
            MessageService.Execute(Messages.ToArray())
                .Subscribe(res =>
                {
                    //If the message has been sent
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        //Guidelines say just publish the event if that is what is needed
                        EventAggregator.Publish(
                            new PatientAlternateResourcesChangedEvent(PatientId,
                                                                      AlternateResourceData.Private));
                        KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                    }

                    else
                    {
                        var responseCode = res[0].ResponseCode;
                        var responseString = PatientInsuranceErrorStrings.ResourceManager.GetString(responseCode);
            RaiseErrorNotification("Private Insurance", responseString, null);
                    }
                    DefaultCommandCompletedObserver.OnCompleted();
                });

        }
        #endregion

        #region OnAddSiteRules

        /// <summary>
        /// Takes the site's mandatory-field entries whose SiteRequiredFileName is exactly "POLICY
        /// HOLDER" (a case-sensitive match) and hands them to the validator as required rules. The
        /// cast relies on the constructor having installed a
        /// PrivateInsuranceEditViewModelValidator.
        /// </summary>
        protected override void AddSiteValidationRules()
        {
            var siteValidationRule =
                MandatoryFields.Where(@file => @file.SiteRequiredFileName.Equals("POLICY HOLDER"));

            ((PrivateInsuranceEditViewModelValidator)Validator).AddRequiredRules(siteValidationRule);
        }

        #endregion

        #region OnInactivate

        /// <summary>
        /// After the user confirms, the end date is set equal to the start date, which shortens
        /// eligibility to its first day. Nothing is sent here; the setter only notifies and
        /// revalidates.
        /// </summary>
        private void OnInactivate()
        {
            ConfirmationRequest.Raise(new Confirmation { Title = "Inactivate Private Insurance", Content = "Are you sure you want to inactivate this private insurance?" },
                                       conf =>
                                       {
                                           if (conf.Confirmed)
                                           {
                                               EligibilityEndDate = EligibilityStartDate;
                                           }
                                       });
        }

        #endregion

        #region Util

        /// <summary>
        /// Formats "City, StateCode Zip": City "A", State.Code "B" and Zip "123" give "A, B 123". A
        /// missing insurer or state gives an empty string, while a null city or zip adds nothing to
        /// the concatenation.
        /// </summary>
        private static string BuildInsurerAddress(Insurer arg)
        {
            return (arg == null || arg.State == null) ? string.Empty : arg.City + ", " + arg.State.Code + " " + arg.Zip;
        }
        #endregion
    }
}
