/*
 * Backs the edit screen for one patient's Medicaid record and its list of eligibility periods.
 * Initialize loads states, relationships and either the saved record (when InsuranceId is set) or
 * a default insurer for a new one; it combines the three streams and starts tracking once they
 * complete. Eligibility rows are edited one at a time in the nested EligibilityViewModel, while
 * ShowAddEligiblity marks the editor open, and CrudManager gathers the rows added or changed along
 * the way. The default command turns the form and those gathered rows into messages, sends them
 * through MessageService and resets the patient workspace on success.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows.Input;
    using AutoMapper;
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Messages;
    using Brinotec.Modules.PatientInsurance.Models;
    using Brinotec.Modules.PatientInsurance.Validators;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MedicaidEditViewModel : InsuranceViewModelBase
    {
        /// <summary>
        /// Backing fields for the bound Medicaid properties below. Assigning MedicaidEligible fills
        /// them through the public setters via AutoMapper, and the default command maps them back
        /// out into the outgoing message.
        /// </summary>
        private string _MessageId;
        
        private string _MedicaidId;
        
        private System.Nullable<long> _InsurerId;
        
        private string _MedicaidNumber;
        
        private string _StateId;
        
        private string _MedicaidName;
        
        private string _InsuredName;
        
        private string _RelationshipToInsuredId;
        
        private string _SexOfInsuredId;
        
        private System.DateTime _DateOfLastUpdate;
        
        private string _RateCode;
        
        private System.Nullable<long> _PlanId;
        
        private string _PrimaryCareProvider;
        
        private bool _CardOnFile;
        
        private System.Nullable<System.DateTime> _CardFilingDate;
        
        private string _GroupInsuranceId;
        
        private System.Nullable<System.DateTime> _MedicaidDateOfBirth;

        /// <summary>
        /// True only from OnAddEligibilityCommand until the editor is saved or cancelled, or
        /// another row is edited or removed. Cancel reads it to decide whether the blank new row in
        /// SelectedEligibility must be dropped.
        /// </summary>
        private bool isAddingNewEligibility;

        private List<ReferenceData> states;

        private List<ReferenceData> relationships;

        private ObservableCollection<MedicaidEligibility> eligibilities;

        private ObservableCollection<Insurer> insurerSearchResults;

        private ObservableCollection<Insurer> planSearchResults;

        private ObservableCollection<EmployerGroupInsurance> groupInsuranceSearchResults;

        /// <summary>
        /// Nested editor for a single eligibility row; values are copied into it when editing
        /// starts and copied back onto SelectedEligibility only on save.
        /// </summary>
        private MedicaidEligibilityViewModel eligibilityViewModel;

        /// <summary>
        /// Row being edited or acted on; a row created by the add command is not in Eligibilities
        /// until it is saved.
        /// </summary>
        private MedicaidEligibility selectedEligibility;

        private bool displayEligibilityError;

        /// <summary>
        /// True while the eligibility editor is open; both the default command and the cancel
        /// command do nothing while it is set.
        /// </summary>
        private bool showAddEligiblity;

        /// <summary>
        /// Taken from the loaded record's Transient flag, or set to true once the data for a new
        /// record has loaded.
        /// </summary>
        private bool isMedicaidTransient;

        /// <summary>
        /// Mirrors the Transient flag of the last non-null SelectedEligibility.
        /// </summary>
        private bool isEligibilityTransient;

        private Insurer selectedInsurer;

        private Insurer selectedPlan;

        private EmployerGroupInsurance selectedGroupInsurance;

        /// <summary>
        /// Set by AddSiteValidationRules from the site's mandatory-field settings.
        /// </summary>
        private bool groupNameRequired;

        /// <summary>
        /// Validator is assigned before the Eligibilities and SelectedEligibility setters below
        /// run, since both of those setters call Validate.
        /// </summary>
        public MedicaidEditViewModel()
        {
            this.isAddingNewEligibility = false;
            this.ShowAddEligiblity = false;
            this.Validator = new MedicaidEditViewModelValidator();
            
            this.CrudManager = new ModelCrudManager<string>();
            this.EligibilityViewModel = new MedicaidEligibilityViewModel();

            // Date bounds are computed once here, so MaxEligibilityDate stays two years past the
            // day the view model was built even if the screen stays open across days.
            this.MinDate = new DateTime(1870, 12, 31);
            this.TodayDate = DateTime.Today;
            this.MinEligibilityDate = DateTime.Parse("1/1/1960");
            this.MaxEligibilityDate = DateTime.Today.AddYears(2);
            
            this.AddEligibilityCommand = new DelegateCommand(this.OnAddEligibilityCommand);
            // Edit, Remove and InactivateEligibility take a can-execute predicate based on
            // SelectedEligibility; the other commands have none, so Prism treats them as always
            // executable.
            this.EditEligibilityCommand = new DelegateCommand(this.OnEditEligibilityCommand, this.CanEditEligibility);
            this.SaveEligibilityCommand = new DelegateCommand(this.OnSaveEligibilityCommand);
            this.RemoveEligibilityCommand = new DelegateCommand(this.OnRemoveEligibility, this.CanRemoveEligibility);
            this.CancelEligibilityCommand = new DelegateCommand(this.OnCancelEligibilityCommand);
            this.GroupInsuranceSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(this.OnGroupInsuranceSearch);
            this.PlanSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(this.OnPlanSearch);
            this.InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(this.OnInsurerSearch);
            this.InactivateCommand = new DelegateCommand(this.OnInactivate);
            this.InactivateEligibilityCommand = new DelegateCommand(this.OnInactivateEligibility, this.CanInactivateEligibility);
            this.InsurerSelectedItemCommand = new DelegateCommand<Insurer>(this.OnInsurerSelectedItemCommand);
            // The collections start empty rather than null, so the save and add handlers can call
            // Contains, IndexOf and ToList before any data has arrived.
            this.PlanSearchResults = new ObservableCollection<Insurer>();
            this.GroupInsuranceSearchResults = new ObservableCollection<EmployerGroupInsurance>();
            this.Eligibilities = new ObservableCollection<MedicaidEligibility>();
            this.InsurerSearchResults = new ObservableCollection<Insurer>();
            this.Relationships = new List<ReferenceData>();
            this.SelectedEligibility = null;
        }

        /// <summary>
        /// Each scalar property below follows the same shape: store the value, raise the change,
        /// then re-run Validate, so validation state follows every edit, including edits made by
        /// AutoMapper.
        /// </summary>
        public string MessageId
        {
            get
            {
                return this._MessageId;
            }
            set
            {
                this._MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }
        
        public string MedicaidId
        {
            get
            {
                return this._MedicaidId;
            }
            set
            {
                this._MedicaidId = value;
                RaisePropertyChanged(() => MedicaidId);
                Validate();
            }
        }
        
        public System.Nullable<long> InsurerId
        {
            get
            {
                return this._InsurerId;
            }
            set
            {
                this._InsurerId = value;
                RaisePropertyChanged(() => InsurerId);
                Validate();
            }
        }
        
        public string MedicaidNumber
        {
            get
            {
                return this._MedicaidNumber;
            }
            set
            {
                this._MedicaidNumber = value;
                RaisePropertyChanged(() => MedicaidNumber);
                Validate();
            }
        }
        
        public string StateId
        {
            get
            {
                return this._StateId;
            }
            set
            {
                this._StateId = value;
                RaisePropertyChanged(() => StateId);
                Validate();
            }
        }

        public string MedicaidName
        {
            get
            {
                return this._MedicaidName;
            }
            set
            {
                this._MedicaidName = value;
                RaisePropertyChanged(() => MedicaidName);
                Validate();
            }
        }
        
        public string InsuredName
        {
            get
            {
                return this._InsuredName;
            }
            set
            {
                this._InsuredName = value;
                RaisePropertyChanged(() => InsuredName);
                Validate();
            }
        }

        public string RelationshipToInsuredId
        {
            get
            {
                return this._RelationshipToInsuredId;
            }
            set
            {
                this._RelationshipToInsuredId = value;
                RaisePropertyChanged(() => RelationshipToInsuredId);
                Validate();
            }
        }

        public string SexOfInsuredId
        {
            get
            {
                return this._SexOfInsuredId;
            }
            set
            {
                this._SexOfInsuredId = value;
                RaisePropertyChanged(() => SexOfInsuredId);
                Validate();
            }
        }

        public System.DateTime DateOfLastUpdate
        {
            get
            {
                return this._DateOfLastUpdate;
            }
            set
            {
                this._DateOfLastUpdate = value;
                RaisePropertyChanged(() => DateOfLastUpdate);
                Validate();
            }
        }

        public string RateCode
        {
            get
            {
                return this._RateCode;
            }
            set
            {
                this._RateCode = value;
                RaisePropertyChanged(() => RateCode);
                Validate();
            }
        }
        
        public System.Nullable<long> PlanId
        {
            get
            {
                return this._PlanId;
            }
            set
            {
                this._PlanId = value;
                RaisePropertyChanged(() => PlanId);
                Validate();
            }
        }
        
        public string PrimaryCareProvider
        {
            get
            {
                return this._PrimaryCareProvider;
            }
            set
            {
                this._PrimaryCareProvider = value;
                RaisePropertyChanged(() => PrimaryCareProvider);
                Validate();
            }
        }
        
        public bool CardOnFile
        {
            get
            {
                return this._CardOnFile;
            }
            set
            {
                this._CardOnFile = value;
                RaisePropertyChanged(() => CardOnFile);
                Validate();
            }
        }
        
        public System.Nullable<System.DateTime> CardFilingDate
        {
            get
            {
                return this._CardFilingDate;
            }
            set
            {
                this._CardFilingDate = value;
                RaisePropertyChanged(() => CardFilingDate);
                Validate();
            }
        }
        
        public string GroupInsuranceId
        {
            get
            {
                return this._GroupInsuranceId;
            }
            set
            {
                this._GroupInsuranceId = value;
                RaisePropertyChanged(() => GroupInsuranceId);
                Validate();
            }
        }
        
        public System.Nullable<System.DateTime> MedicaidDateOfBirth
        {
            get
            {
                return this._MedicaidDateOfBirth;
            }
            set
            {
                this._MedicaidDateOfBirth = value;
                RaisePropertyChanged(() => MedicaidDateOfBirth);
                Validate();
            }
        }

        public ICommand GroupInsuranceSearchCommand { get; set; }

        public ICommand PlanSearchCommand { get; set; }

        public ICommand InsurerSearchCommand { get; set; }

        public ICommand AddEligibilityCommand { get; set; }

        public ICommand EditEligibilityCommand { get; set; }

        public ICommand SaveEligibilityCommand { get; set; }

        public ICommand RemoveEligibilityCommand { get; set; }

        public ICommand InactivateEligibilityCommand { get; set; }

        public ICommand CancelEligibilityCommand { get; set; }

        public ICommand InactivateCommand { get; set; }

        public ICommand InsurerSelectedItemCommand { get; set; }
        
        /// <summary>
        /// Filled from the reference-data stream during Initialize.
        /// </summary>
        public List<ReferenceData> States
        {
            get { return states; }
            set { states = value; RaisePropertyChanged(() => States); }
        }

        public List<ReferenceData> Relationships
        {
            get { return relationships; }
            set { relationships = value; RaisePropertyChanged(() => Relationships); }
        }

        /// <summary>
        /// The setter re-runs Validate. Replacing the whole collection raises a change for the
        /// property itself, which the save and inactivate handlers use after changing a row in
        /// place.
        /// </summary>
        public ObservableCollection<MedicaidEligibility> Eligibilities
        {
            get { return eligibilities; }
            set { eligibilities = value; RaisePropertyChanged(() => Eligibilities); Validate(); }
        }

        public ObservableCollection<Insurer> InsurerSearchResults
        {
            get { return insurerSearchResults; }
            set { insurerSearchResults = value; RaisePropertyChanged(() => InsurerSearchResults); }
        }

        public ObservableCollection<Insurer> PlanSearchResults
        {
            get { return planSearchResults; }
            set { planSearchResults = value; RaisePropertyChanged(() => PlanSearchResults); }
        }

        public ObservableCollection<EmployerGroupInsurance> GroupInsuranceSearchResults
        {
            get { return groupInsuranceSearchResults; }
            set { groupInsuranceSearchResults = value; RaisePropertyChanged(() => GroupInsuranceSearchResults); }
        }

        public MedicaidEligibilityViewModel EligibilityViewModel
        {
            get { return eligibilityViewModel; }
            set { eligibilityViewModel = value; RaisePropertyChanged(() => EligibilityViewModel); }
        }

        /// <summary>
        /// A null value leaves IsEligibilityTransient at its previous value; only a real row
        /// updates it.
        /// </summary>
        public MedicaidEligibility SelectedEligibility
        {
            get { return selectedEligibility; }
            set 
            { 
                selectedEligibility = value;

                if (value != null)
                    IsEligibilityTransient = value.Transient;

                RaisePropertyChanged(() => SelectedEligibility);
                Validate();
            }
        }

        /// <summary>
        /// Write-only entry point for a loaded record. AutoMapper copies matching members onto this
        /// view model before the null check runs. The Transient flag and the three lookup objects
        /// are then copied across, because the Id properties alone do not give the bound pickers an
        /// object to display.
        /// </summary>
        public MedicaidEligible MedicaidEligible
        {
            set
            {
                Mapper.Map(value, this);
                
                if (value == null)
                    return;

                IsMedicaidTransient = value.Transient;

                SelectedGroupInsurance = value.GroupInsurance;
                SelectedPlan = value.Plan;
                SelectedInsurer = value.Insurer;
            }
        }

        public bool DisplayEligibilityError
        {
            get { return displayEligibilityError; }
            set { displayEligibilityError = value; RaisePropertyChanged(() => DisplayEligibilityError); }
        }

        /// <summary>
        /// Opening or closing the editor does not run Validate here; the handlers that change it
        /// call Validate themselves where needed.
        /// </summary>
        public bool ShowAddEligiblity
        {
            get { return showAddEligiblity; }
            set { showAddEligiblity = value; RaisePropertyChanged(() => ShowAddEligiblity); }
        }

        public bool IsMedicaidTransient
        {
            get { return isMedicaidTransient; }
            set { isMedicaidTransient = value; RaisePropertyChanged(() => IsMedicaidTransient); }
        }

        public bool IsEligibilityTransient
        {
            get { return isEligibilityTransient; }
            set { isEligibilityTransient = value; RaisePropertyChanged(() => IsEligibilityTransient); }
        }

        public Insurer SelectedInsurer
        { 
            get { return selectedInsurer; }
            set { selectedInsurer = value; RaisePropertyChanged(() => SelectedInsurer); Validate(); }
        }

        public Insurer SelectedPlan
        {
            get { return selectedPlan; }
            set { selectedPlan = value; RaisePropertyChanged(() => SelectedPlan); Validate(); }
        }

        public EmployerGroupInsurance SelectedGroupInsurance
        {
            get { return selectedGroupInsurance; }
            set { selectedGroupInsurance = value; RaisePropertyChanged(() => SelectedGroupInsurance); Validate(); }
        }

        public bool GroupNameRequired
        {
            get { return groupNameRequired; }
            set { groupNameRequired = value; RaisePropertyChanged(() => GroupNameRequired); }
        }

        /// <summary>
        /// Rebuilt on every run of the default command, so it only ever holds the messages from the
        /// latest save.
        /// </summary>
        public List<Brinotec.Common.Messages.IMessage> Messages { get; set; }

        /// <summary>
        /// Gathers the eligibility rows added or changed since load; the default command reads its
        /// AddedModels and UpdatedModels to build the eligibility messages.
        /// </summary>
        protected ModelCrudManager<string> CrudManager { get; set; }

        public DateTime TodayDate { get; set; }

        public DateTime MinEligibilityDate { get; set; }

        public DateTime MaxEligibilityDate { get; set; }
        
        /// <summary>
        /// Min date.
        /// </summary>
        public DateTime MinDate { get; set; }

        /// <summary>
        /// Marks the screen busy and clears both focus flags until the loading callbacks finish. A
        /// non-null InsuranceId means an existing record is loaded; otherwise defaults are prepared
        /// for a new one.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            SetSecondaryFocus = false;
            SetDefaultFocus = false;
            
            if (this.InsuranceId != null)
            {
                GetExistingInsurance();
            }
            else
            {
                GetNewInsuranceInformation();
            }
        }

        /// <summary>
        /// CombineLatest emits only after each of the three sources has produced a value, and
        /// completes once all of them complete. Both kinds of tracking begin only in the completion
        /// callback, after the loaded values have already gone through the setters.
        /// </summary>
        private void GetExistingInsurance()
        {
            var eligible = DataQueryService.GetDataItem<MedicaidEligible>("MedicaidEligible", InsuranceId, true, 5);
            Observable.CombineLatest(new IObservable<object>[] { Ref.State, Ref.Relationship, eligible })
                .Subscribe(
                xlist =>
                {
                    // The as casts give null on a type mismatch; a null record still passes
                    // through Mapper.Map in the MedicaidEligible setter before that setter returns
                    // early.
                    States = xlist[0] as List<ReferenceData>;
                    Relationships = xlist[1] as List<ReferenceData>;
                    MedicaidEligible = xlist[2] as MedicaidEligible;
                },
                () =>
                {
                    EligibilityViewModel.BeginTracking();
                    BeginDirtyTracking();
                    IsBusy = false;
                    SetDefaultFocus = true;
                });
        }

        /// <summary>
        /// Loads the insurer named by AddInsurerId as the default and, if the patient has an open
        /// tile, fills the insured fields from that patient.
        /// </summary>
        private void GetNewInsuranceInformation()
        {
            var defaultInsurer = DataQueryService.GetDataItem<Insurer>("Insurer", AddInsurerId, false, 5);

            Observable
                .CombineLatest(new IObservable<object>[] { Ref.State, Ref.Relationship, defaultInsurer })
                .Subscribe(
                xlist =>
                {
                    States = (List<ReferenceData>)xlist[0];
                    Relationships = (List<ReferenceData>)xlist[1];
                    SelectedInsurer = (Insurer)xlist[2];
                    // Looks up the patient's open tile by PatientId; when none is found, the
                    // insured name, birth date and relationship keep their defaults.
                    PatientInformation = PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId)
                         ? PatientWorkspaceService.OpenPatientTiles[PatientId]
                         : null;

                    if (PatientInformation == null)
                        return;

                    //Set the default values for the insured Information using the patient information
                    InsuredName = MedicaidName = PatientInformation.ActualName;
                    MedicaidDateOfBirth = this.PatientInformation.DateOfBirth;
                    // The default relationship is the reference entry whose Name is exactly
                    // "SELF".
                    RelationshipToInsuredId = Relationships.FirstOrDefault(x => x.Name == "SELF").Id;
                },
                () =>
                {
                    // On completion the new record is marked transient and a blank eligibility
                    // editor opens at once. Focus moves to the secondary area, where that editor
                    // sits, instead of the default area.
                    IsMedicaidTransient = true;
                    OnAddEligibilityCommand();
                    EligibilityViewModel.BeginTracking();
                    BeginDirtyTracking();
                    IsBusy = false;
                    SetDefaultFocus = false;
                    SetSecondaryFocus = true;
                });
        }

        /// <summary>
        /// Checks run in order: an untouched form just closes the workspace, an invalid form stops,
        /// and an open eligibility editor stops, because its pending row must be saved or cancelled
        /// first.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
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

            if (ShowAddEligiblity)
            {
                return;
            }

            this.Messages = new List<IMessage>();

            //Build up the messages
            if (!string.IsNullOrEmpty(this.InsuranceId))
            {
                var eligible = new ChangeMedicaidEligible();
                Mapper.Map(this, eligible);
                eligible.MedicaidId = this.InsuranceId;
                // Lookup ids come from the selected objects and override whatever AutoMapper
                // copied from the Id properties. A cleared picker therefore sends null, e.g. no
                // SelectedPlan gives PlanId null.
                eligible.PlanId = this.SelectedPlan == null ? (long?)null : this.SelectedPlan.ID;
                eligible.GroupInsuranceId = this.SelectedGroupInsurance == null ? null : this.SelectedGroupInsurance.ID.ToString();
                eligible.InsurerId = this.SelectedInsurer == null ? (long?)null : this.SelectedInsurer.ID;

                this.Messages.Add(eligible);

                foreach (Brinotec.Common.Model<string> changedModel in this.CrudManager.UpdatedModels)
                {
                    var changeEligibility = new ChangeMedicaidEligibility();
                    Mapper.Map(changedModel as MedicaidEligibility, changeEligibility);
                    // A changed row's own ID is sent as EligibilityId, separate from ParentId.
                    changeEligibility.EligibilityId = changedModel.ID;
                    changeEligibility.ParentId = this.InsuranceId;

                    this.Messages.Add(changeEligibility);
                }

                foreach (Brinotec.Common.Model<string> addedModel in this.CrudManager.AddedModels)
                {
                    var addEligibility = new AddMedicaidEligibility();
                    Mapper.Map(addedModel as MedicaidEligibility, addEligibility);
                    addEligibility.ParentId = this.InsuranceId;

                    this.Messages.Add(addEligibility);
                }
            }
            else
            {
                // New record: a single AddMedicaidEligible message that carries the added rows
                // nested inside it. Here a lookup id is overwritten only when its picker has a
                // selection; otherwise the value AutoMapper copied stays.
                var eligible = new AddMedicaidEligible();
                Mapper.Map(this, eligible);

                if (this.SelectedPlan != null)
                {
                    eligible.PlanId = this.SelectedPlan.ID;
                }

                if (this.SelectedGroupInsurance != null)
                {
                    eligible.GroupInsuranceId = this.SelectedGroupInsurance.ID.ToString();
                }

                if (this.SelectedInsurer != null)
                {
                    eligible.InsurerId = this.SelectedInsurer.ID;
                }

                // Only AddedModels is read on this path; no separate change messages are built for
                // a new record.
                List<AddMedicaidEligibility> eligibilities = new List<AddMedicaidEligibility>();
                foreach (Brinotec.Common.Model<string> addedModel in this.CrudManager.AddedModels)
                {
                    var eligibility = addedModel as MedicaidEligibility;
                    var addEligibility = new AddMedicaidEligibility();
                    Mapper.Map(eligibility, addEligibility);
                    eligibilities.Add(addEligibility);
                }

                eligible.Eligibilities = eligibilities;

                this.Messages.Add(eligible);
            }

            // Only the first response decides the outcome. Success publishes the
            // alternate-resources event and closes the workspace. Failure shows the error string
            // stored under the response's ResponseCode.
            this.MessageService.Execute(this.Messages.ToArray()).Subscribe(
                (List<MessageResponse> res) =>
                {
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(this.PatientId, AlternateResourceData.Medicaid));
                        KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                    }
                    else
                    {
                        string errorKey = res[0].ResponseCode;

                        this.RaiseErrorNotification(
                        "Medicaid",
                        Brinotec.Modules.PatientInsurance.Resources.PatientInsuranceErrorStrings.ResourceManager.GetString(errorKey));
                    }

                    // The completion observer is signalled on both branches, so callers waiting on
                    // the default command are released whether the save worked or failed.
                    DefaultCommandCompletedObserver.OnCompleted();
                });
        }

        /// <summary>
        /// Keeps the site's mandatory-field entries for "MEDICAID ELIGIBLE" and hands them to the
        /// validator. GroupNameRequired becomes true only if the first such entry marks "GROUP
        /// NAME" as required; with no entries it is false.
        /// </summary>
        protected override void AddSiteValidationRules()
        {
            var mandatoryFields = this.MandatoryFields.Where(file => file.SiteRequiredFileName.Equals("MEDICAID ELIGIBLE"));
            ((MedicaidEditViewModelValidator)Validator).AddRequiredRules(mandatoryFields);
            var temp = mandatoryFields.FirstOrDefault();
            GroupNameRequired = temp != null && temp.RequiredFieldName.Any(mef => mef.RequiredField.Equals("GROUP NAME") && mef.Required);
        }

        /// <summary>
        /// While the eligibility editor is open, the screen-level cancel is ignored; the editor has
        /// its own cancel command.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if (ShowAddEligiblity)
                return;

            base.ExecuteCancelCommand();
        }

        private void OnInsurerSelectedItemCommand(Insurer item)
        {
            var id = item.ID;
        }

        /// <summary>
        /// Two rows match when their start dates fall on the same calendar day; the time of day is
        /// ignored, so 08:00 and 17:30 on the same day compare equal.
        /// </summary>
        private static bool EligibilityRemoveCriteria(Brinotec.Common.Model<string> added, Brinotec.Common.Model<string> model)
        {
            return ((MedicaidEligibility)added).StartDate.Date.Equals((((MedicaidEligibility)model)).StartDate.Date);
        }

        private bool CanEditEligibility()
        {
            return SelectedEligibility != null;
        }

        /// <summary>
        /// Copies the selected row into the editor and gives it a snapshot list of every row. The
        /// start date stays editable only for rows that have no ID yet.
        /// </summary>
        private void OnEditEligibilityCommand()
        {
            if (SelectedEligibility == null)
            {
                return;
            }

            Mapper.Map(SelectedEligibility, EligibilityViewModel);
            EligibilityViewModel.MedicaidEligibilities = Eligibilities.ToList();
            EligibilityViewModel.MedicaidEligibility = SelectedEligibility;
            EligibilityViewModel.CanEditStartDate = string.IsNullOrEmpty(SelectedEligibility.ID);
            
            ShowAddEligiblity = true;
            SetDefaultFocus = false;
            SetSecondaryFocus = true;

            // Editing an existing row is not an add, so a later cancel keeps the row in place; its
            // edits only ever lived in the editor.
            isAddingNewEligibility = false;
            Validate();
        }

        /// <summary>
        /// After an add, cancelling drops the blank row by clearing the selection. After an edit,
        /// the row is untouched, because nothing was mapped back onto it.
        /// </summary>
        private void OnCancelEligibilityCommand()
        {
            if (isAddingNewEligibility)
            {
                SelectedEligibility = null;
            }

            isAddingNewEligibility = false;
            ShowAddEligiblity = false;

            SetSecondaryFocus = false;
            SetDefaultFocus = true;

            Validate();
        }

        /// <summary>
        /// The editor must pass its own validation first. Its values are then mapped onto
        /// SelectedEligibility, which is the same object already in Eligibilities when an existing
        /// row is edited.
        /// </summary>
        private void OnSaveEligibilityCommand()
        {
            if (!EligibilityViewModel.IsViewModelValid())
            {
                return;
            }

            Mapper.Map(EligibilityViewModel, SelectedEligibility);

            // Rows that have an ID are always handed to CrudManager. A new row without an ID is
            // handed over only if it is not already in AddedModels, so saving it a second time
            // does not pass it again.
            if (!string.IsNullOrEmpty(SelectedEligibility.ID) || !this.CrudManager.AddedModels.Contains(SelectedEligibility))
            {
                this.CrudManager.AddOrUpdateModel(SelectedEligibility);
            }

            // A new row is appended. An existing row is taken out and put back at the same index,
            // and then the collection is replaced, so bound views see the row as changed even
            // though its reference is unchanged.
            if (!Eligibilities.Contains(SelectedEligibility))
            {
                Eligibilities.Add(SelectedEligibility);
            }
            else
            {
                MedicaidEligibility reference = SelectedEligibility;
                int index = Eligibilities.IndexOf(SelectedEligibility);
                Eligibilities.RemoveAt(index);
                Eligibilities.Insert(index, reference);
                Eligibilities = new ObservableCollection<MedicaidEligibility>(Eligibilities);
            }

            DisplayEligibilityError = (Eligibilities == null || Eligibilities.Count <= 0) == true;
            Validate();
            // The selection is cleared only after Validate has run, and the editor is then closed
            // and focus returned to the main form.
            SelectedEligibility = null;
            ShowAddEligiblity = false;
            SetSecondaryFocus = false;
            isAddingNewEligibility = false;
            SetDefaultFocus = true;
        }

        /// <summary>
        /// Starts a blank row that is not yet in Eligibilities and maps its empty values into the
        /// editor; the start date is always editable for a new row.
        /// </summary>
        private void OnAddEligibilityCommand()
        {
            SelectedEligibility = new MedicaidEligibility();
            Mapper.Map(SelectedEligibility, EligibilityViewModel);
            EligibilityViewModel.MedicaidEligibilities = Eligibilities.ToList();
            EligibilityViewModel.MedicaidEligibility = SelectedEligibility;
            EligibilityViewModel.CanEditStartDate = true;
            ShowAddEligiblity = true;
            isAddingNewEligibility = true;

            SetDefaultFocus = false;
            SetSecondaryFocus = true;
        }

        /// <summary>
        /// Only transient rows can be removed; rows that are not transient can only be inactivated,
        /// since CanInactivateEligibility is the exact complement.
        /// </summary>
        private bool CanRemoveEligibility()
        {
            return SelectedEligibility != null &&
                SelectedEligibility.Transient;
        }

        /// <summary>
        /// The confirmation callback reads SelectedEligibility when the user answers. It removes
        /// the row from CrudManager by start-date match and from the visible list.
        /// </summary>
        private void OnRemoveEligibility()
        {
            isAddingNewEligibility = false;
            if (SelectedEligibility != null)
            {
                this.ConfirmationRequest.Raise(
                new Confirmation
                {
                    Title = "Confirm Remove",
                    Content = "Are you sure you want to remove."
                },
                conf =>
                {
                    if (!conf.Confirmed)
                        return;

                    this.CrudManager.RemoveModel(SelectedEligibility, EligibilityRemoveCriteria);
                    Eligibilities.Remove(SelectedEligibility);

                    Validate();
                    SetSecondaryFocus = false;
                    SetDefaultFocus = true;
                });
            }
        }

        private bool CanInactivateEligibility()
        {
            return SelectedEligibility != null &&
                !SelectedEligibility.Transient;
        }

        /// <summary>
        /// Inactivating sets EndDate equal to StartDate, giving the period zero length. The row is
        /// passed to CrudManager unless it is already among the updated models.
        /// </summary>
        private void OnInactivateEligibility()
        {
            this.ConfirmationRequest.Raise(
            new Confirmation
            {
                Title = "Confirm Inactivate",
                Content = "Are you sure you want to inactivate this eligibility?"
            },
            conf =>
            {
                if (!conf.Confirmed)
                    return;
                
                SelectedEligibility.EndDate = SelectedEligibility.StartDate;
                
                if (!this.CrudManager.UpdatedModels.Contains(SelectedEligibility))
                {
                    this.CrudManager.AddOrUpdateModel(SelectedEligibility);
                }
                var reference = SelectedEligibility;
                int index = Eligibilities.IndexOf(SelectedEligibility);
                // The copy is taken before the remove-and-reinsert and holds the same references
                // in their original order; assigning it replaces the bound collection.
                var copy = new ObservableCollection<MedicaidEligibility>(Eligibilities);
                Eligibilities.RemoveAt(index);
                Eligibilities.Insert(index, reference);
                Eligibilities = copy;
                Validate();
                isAddingNewEligibility = false;
                SetSecondaryFocus = false;
                SetDefaultFocus = true;
            });
        }

        /// <summary>
        /// Closes every eligibility row the same way a single inactivation does, with EndDate set
        /// to StartDate, and registers each row as updated. Nothing is sent until the default
        /// command runs.
        /// </summary>
        private void OnInactivate()
        {
            this.ConfirmationRequest.Raise(
            new Confirmation
            {
                Title = "Inactivate Medicaid Insurance",
                Content = "Are you sure you want to inactivate the medicaid insurance?"
            },
            conf =>
            {
                if (!conf.Confirmed)
                    return;

                var copyList = new List<MedicaidEligibility>();

                foreach (MedicaidEligibility eligibility in Eligibilities)
                {
                    eligibility.EndDate = eligibility.StartDate;
                    
                    if (!this.CrudManager.UpdatedModels.Contains(eligibility))
                    {
                        this.CrudManager.AddOrUpdateModel(eligibility);
                    }

                    copyList.Add(eligibility);
                    Validate();
                }

                // Replacing the collection makes the bound list show the new end dates and re-runs
                // Validate once more.
                Eligibilities = new ObservableCollection<MedicaidEligibility>(copyList);
            });
        }

        /// <summary>
        /// Group plans whose name or number contain the text (EmployerGroupInsurance/Search).
        /// </summary>
        private void OnGroupInsuranceSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<EmployerGroupInsurance>("EmployerGroupInsurance", "Search", SearchResults.Text(args)), args, GroupInsuranceSearchResults);
        }

        /// <summary>
        /// A Medicaid plan is an insurer (MedicaidEligible.Plan): Insurer/Search, as for the insurer box.
        /// </summary>
        private void OnPlanSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, PlanSearchResults);
        }

        /// <summary>
        /// All three searches differ only in the entity queried and in the results collection
        /// passed to SearchResults.Fill; the plan and insurer boxes both query Insurer/Search.
        /// </summary>
        private void OnInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }
    }
}
