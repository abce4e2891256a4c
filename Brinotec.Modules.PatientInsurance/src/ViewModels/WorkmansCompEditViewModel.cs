/*
 * Backs the edit screen for one workers' compensation injury record. Initialize loads the
 * claim-status reference list together with either the saved record (when InsuranceId is set) or
 * just the insurer named by AddInsurerId (for a new record), copies them into this object's
 * properties and then starts dirty tracking. Each scalar property setter raises a change
 * notification and re-runs validation, while three autocomplete search commands refill bound
 * result collections. ExecuteDefaultCommand closes the workspace when nothing changed; otherwise
 * it validates, maps this object into one add or change message, sends it and, on success,
 * publishes a change event and resets the patient workspace.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;

using Microsoft.Practices.Prism.Commands;

using Brinotec.Client.Infrastructure.Commands;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Input;
using Brinotec.Common;
using AutoMapper;
using Brinotec.Common.Models;
using Brinotec.Common.Messages;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Resources;

using Brinotec.Modules.PatientInsurance.Validators;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;

using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WorkmansCompEditViewModel : InsuranceViewModelBase
    {
        /// <summary>
        /// Backing fields for the bound scalar properties; a new record starts with all of them
        /// null or false, and only Insurer is filled in by Initialize.
        /// </summary>
        string _MessageId = null;
        string _WorkmansCompId = null;
        DateTime? _DateOfInjury = null;
        long? _InsurerId = null;
        DateTime? _EffectiveDate = null;
        DateTime? _ExpirationDate = null;
        string _PatientsEmployerId = null;
        string _GroupInsuranceId = null;
        string _PatientsAttorney = null;
        string _TypeOfAccident = null;
        string _DescOfInjury = null;
        string _Notes = null;
        bool _ClaimFiled = false;
        string _ClaimNumber = null;
        string _ClaimStatusId = null;
        DateTime? _DateLastWorked = null;
        DateTime? _DisabilityStartDate = null;
        DateTime? _DisabilityEndDate = null;
        DateTime? _WorkReturnAuthDate = null;
        string _ContactInfo = null;

        /// <summary>
        /// Holds the single add or change message built by ExecuteDefaultCommand; it is rebuilt on
        /// each save.
        /// </summary>
        List<IMessage> messages;
        ObservableCollection<Insurer> insurerSearchResults;
        ObservableCollection<EmployerGroupInsurance> groupInsuranceSearchResults;
        ObservableCollection<Employer> employerSearchResults;
        List<ReferenceData> claimStatusList;
        /// <summary>
        /// The selected lookup objects, kept apart from the scalar id properties; on save their IDs
        /// decide the ids that are sent.
        /// </summary>
        Insurer insurer;
        Employer patientEmployer;
        EmployerGroupInsurance groupInsurance;

        /// <summary>
        /// Every scalar setter below follows one pattern: store, notify, then Validate, so the
        /// rules always see the new value. There is no equality check, so assigning an unchanged
        /// value still notifies and validates, and Mapper.Map into this object runs one validation
        /// pass per mapped property.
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
                this.RaisePropertyChanged(() => this.MessageId);
                this.Validate();
            }
        }

        public string WorkmansCompId
        {
            get
            {
                return _WorkmansCompId;
            }
            set
            {
                _WorkmansCompId = value;
                this.RaisePropertyChanged(() => this.WorkmansCompId);
                this.Validate();
            }
        }

        public DateTime? DateOfInjury
        {
            get
            {
                return _DateOfInjury;
            }
            set
            {
                _DateOfInjury = value;
                this.RaisePropertyChanged(() => this.DateOfInjury);
                this.Validate();
            }
        }

        public long? InsurerId
        {
            get
            {
                return _InsurerId;
            }
            set
            {
                _InsurerId = value;
                this.RaisePropertyChanged(() => this.InsurerId);
                this.Validate();
            }
        }

        public DateTime? EffectiveDate
        {
            get
            {
                return _EffectiveDate;
            }
            set
            {
                _EffectiveDate = value;
                this.RaisePropertyChanged(() => this.EffectiveDate);
                this.Validate();
            }
        }

        public DateTime? ExpirationDate
        {
            get
            {
                return _ExpirationDate;
            }
            set
            {
                _ExpirationDate = value;
                this.RaisePropertyChanged(() => this.ExpirationDate);
                this.Validate();
            }
        }

        public string PatientsEmployerId
        {
            get
            {
                return _PatientsEmployerId;
            }
            set
            {
                _PatientsEmployerId = value;
                this.RaisePropertyChanged(() => this.PatientsEmployerId);
                this.Validate();
            }
        }

        public string GroupInsuranceId
        {
            get
            {
                return _GroupInsuranceId;
            }
            set
            {
                _GroupInsuranceId = value;
                this.RaisePropertyChanged(() => this.GroupInsuranceId);
                this.Validate();
            }
        }

       
        public string PatientsAttorney
        {
            get
            {
                return _PatientsAttorney;
            }
            set
            {
                _PatientsAttorney = value;
                this.RaisePropertyChanged(() => this.PatientsAttorney);
                this.Validate();
            }
        }

        public string TypeOfAccident
        {
            get
            {
                return _TypeOfAccident;
            }
            set
            {
                _TypeOfAccident = value;
                this.RaisePropertyChanged(() => this.TypeOfAccident);
                this.Validate();
            }
        }

        public string DescOfInjury
        {
            get
            {
                return _DescOfInjury;
            }
            set
            {
                _DescOfInjury = value;
                this.RaisePropertyChanged(() => this.DescOfInjury);
                this.Validate();
            }
        }

        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                _Notes = value;
                this.RaisePropertyChanged(() => this.Notes);
                this.Validate();
            }
        }

        public bool ClaimFiled
        {
            get
            {
                return _ClaimFiled;
            }
            set
            {
                _ClaimFiled = value;
                this.RaisePropertyChanged(() => this.ClaimFiled);
                this.Validate();
            }
        }

        public string ClaimNumber
        {
            get
            {
                return _ClaimNumber;
            }
            set
            {
                _ClaimNumber = value;
                this.RaisePropertyChanged(() => this.ClaimNumber);
                this.Validate();
            }
        }

        public string ClaimStatusId
        {
            get
            {
                return _ClaimStatusId;
            }
            set
            {
                _ClaimStatusId = value;
                this.RaisePropertyChanged(() => this.ClaimStatusId);
                this.Validate();
            }
        }

        public DateTime? DateLastWorked
        {
            get
            {
                return _DateLastWorked;
            }
            set
            {
                _DateLastWorked = value;
                this.RaisePropertyChanged(() => this.DateLastWorked);
                this.Validate();
            }
        }    
        

        public DateTime? DisabilityStartDate
        {
            get
            {
                return _DisabilityStartDate;
            }
            set
            {
                _DisabilityStartDate = value;
                this.RaisePropertyChanged(() => this.DisabilityStartDate);
                this.Validate();
            }
        }

        public DateTime? DisabilityEndDate
        {
            get
            {
                return _DisabilityEndDate;
            }
            set
            {
                _DisabilityEndDate = value;
                this.RaisePropertyChanged(() => this.DisabilityEndDate);
                this.Validate();
            }
        }

        public DateTime? WorkReturnAuthDate
        {
            get
            {
                return _WorkReturnAuthDate;
            }
            set
            {
                _WorkReturnAuthDate = value;
                this.RaisePropertyChanged(() => this.WorkReturnAuthDate);
                this.Validate();
            }
        }

        public string ContactInfo
        {
            get
            {
                return _ContactInfo;
            }
            set
            {
                _ContactInfo = value;
                this.RaisePropertyChanged(() => this.ContactInfo);
                this.Validate();
            }
        }


        /// <summary>
        /// Each search command is paired with a collection created here, so the bindings have a
        /// non-null target before any search runs.
        /// </summary>
        public WorkmansCompEditViewModel()
            : base()
        {
            Validator = new WorkmansCompEditViewModelValidator();
            GroupInsuranceSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnGroupInsuranceSearch);
            GroupInsuranceSearchResults = new ObservableCollection<EmployerGroupInsurance>();

            EmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnEmployerSearch);
            EmployerSearchResults = new ObservableCollection<Employer>();

            InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnInsurerSearch);
            InsurerSearchResults = new ObservableCollection<Insurer>();

            InsurerSelectedItemCommand = new DelegateCommand<Insurer>(OnInsurerSelectedItemCommand);

            MinDate = DateTime.Parse("12/31/1870", CultureInfo.InvariantCulture); // Set most-early date for date fields
            // TodayDate and MaxEligibilityDate are computed once at construction; if the screen
            // stays open past midnight they keep the earlier day.
            TodayDate = System.DateTime.Today;
            // InvariantCulture makes these strings parse as month/day/year whatever the user's
            // regional settings are.
            MinEligibilityDate = DateTime.Parse("1/1/1960", CultureInfo.InvariantCulture);
            // The upper eligibility bound is two years past the day the view model was created.
            MaxEligibilityDate = DateTime.Today.AddYears(2);
        }

        public ICommand GroupInsuranceSearchCommand { get; set; }
        public ICommand EmployerSearchCommand { get; set; }
        public ICommand InsurerSearchCommand { get; set; }
        public ICommand InsurerSelectedItemCommand { get; set; }

        void OnInsurerSelectedItemCommand(Insurer item)
        {
            var newInsurerId = item.ID;
        }

        /// <summary>
        /// Replacing a whole collection raises a change notification so the bound control switches
        /// to the new instance.
        /// </summary>
        public ObservableCollection<Insurer> InsurerSearchResults
        {
            get { return insurerSearchResults; }
            set { insurerSearchResults = value;
            this.RaisePropertyChanged(() => this.InsurerSearchResults);
            }
        }
        public ObservableCollection<EmployerGroupInsurance> GroupInsuranceSearchResults
        {
            get { return groupInsuranceSearchResults; }
            set { groupInsuranceSearchResults = value;
            this.RaisePropertyChanged(() => this.GroupInsuranceSearchResults);
            }
        }
        public ObservableCollection<Employer> EmployerSearchResults
        {
            get { return employerSearchResults; }
            set { employerSearchResults = value;
            this.RaisePropertyChanged(() => this.EmployerSearchResults);
            }
        }

        public List<ReferenceData> ClaimStatusList { get { return claimStatusList; } set { claimStatusList = value; this.RaisePropertyChanged(() => this.ClaimStatusList); } }

        /// <summary>
        /// Write-only entry point for a loaded record. A null value is ignored and leaves current
        /// values in place. Mapper.Map fills the scalar properties first, and the three related
        /// objects are then set from the same record, so Insurer, PatientEmployer and
        /// GroupInsurance match the loaded data.
        /// </summary>
        public DateOfWcInjury DateOfWcInjury
        {
            set
            {
                if (value != null)
                {
                    Mapper.Map<DateOfWcInjury, WorkmansCompEditViewModel>(value, this);
                    PatientEmployer = value.PatientsEmployer;
                    GroupInsurance = value.GroupInsurance;
                    Insurer = value.Insurer;
                }
            }
        }

        /// <summary>
        /// Setting Insurer, PatientEmployer or GroupInsurance notifies but does not call Validate,
        /// unlike the scalar properties.
        /// </summary>
        public Insurer Insurer
        { 
            get { return insurer; }
            set
            {
                insurer = value;
                this.RaisePropertyChanged(() => this.Insurer);
            }
        }
        public Employer PatientEmployer
        {
            get { return patientEmployer; }
            set
            {
                patientEmployer = value;
                this.RaisePropertyChanged(() => this.PatientEmployer);
            }
        }
        public EmployerGroupInsurance GroupInsurance
        {
            get { return groupInsurance; }
            set
            {
                groupInsurance = value;
                this.RaisePropertyChanged(() => this.GroupInsurance);
            }
        }

        /// <summary>
        /// Bounds exposed for binding by date fields; they are set in the constructor and nothing
        /// in this class changes them afterwards.
        /// </summary>
        public DateTime TodayDate { get; set; }
        public DateTime MinEligibilityDate { get; set; }
        public DateTime MaxEligibilityDate { get; set; }
        public DateTime MinDate { get; set; }       

        /// <summary>
        /// Also serves as the title passed to RaiseErrorNotification when a save fails.
        /// </summary>
        public override string ToString()
        {
            return "Workmen's Compensation";
        }

        /// <summary>
        /// IsBusy and SetDefaultFocus are set before base.Initialize, and InsuranceId and
        /// AddInsurerId are read only after it returns.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            IsBusy = true;
            SetDefaultFocus = false;
            base.Initialize(navigationContext);

            // A non-empty InsuranceId means an existing record is edited; otherwise the screen
            // adds a new one.
            if (!String.IsNullOrEmpty(InsuranceId))
            {
                // Fetch existing document
                var dataItem = DataQueryService.GetDataItem<DateOfWcInjury>("WorkmansCompensation", InsuranceId);
                 
                // CombineLatest first emits once both sources have produced a value, and emits
                // again whenever either source does. Index 0 is the claim-status list and index 1
                // the data item, matching the argument order. The `as` casts give null if a source
                // yields another type, and the DateOfWcInjury setter ignores null.
                Observable.CombineLatest<object>(Ref.ClaimStatus, dataItem).Subscribe(xlist => 
                    {
                        ClaimStatusList = xlist[0] as List<ReferenceData>;
                        DateOfWcInjury = xlist[1] as DateOfWcInjury;
                        // Dirty tracking starts only after the loaded values are in place, so
                        // filling the form from the record does not count as an edit.
                        BeginDirtyTracking();
                        IsBusy = false;
                        SetDefaultFocus = true;
                    });

            }
            else
            {
                // For a new record only the insurer is preloaded; all other fields stay at their
                // empty defaults.
                var dataItem = DataQueryService.GetDataItem<Insurer>("Insurer", AddInsurerId, false);

                Observable.CombineLatest<object>(Ref.ClaimStatus, dataItem).Subscribe(xlist =>
                 {
                     ClaimStatusList = xlist[0] as List<ReferenceData>;
                     // Insurer is set directly, so the scalar InsurerId stays null until something
                     // else sets it; the save path reads Insurer itself.
                     Insurer = xlist[1] as Insurer;
                     BeginDirtyTracking();
                     IsBusy = false;
                     SetDefaultFocus = true;
                 });
            }

        }

        /// <summary>
        /// Runs the save. There are three outcomes: close without saving, stay open on validation
        /// failure, or send one message and react to its response.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing to save, close out
            if (!IsDirty)
            {
                // KeepAlive is cleared before the reset so the workspace reset does not keep this
                // view.
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            // Validate the view model
            if (!this.Validate())
            {
                return;
            }

            // A non-empty InsuranceId sends a change message and a null or empty one sends an add
            // message, matching how Initialize treats a new record.
            if (!String.IsNullOrEmpty(InsuranceId))
            {
                var message = new ChangeWorkmansCompensationInjury();

                // Mapper.Map copies the matching properties first; the lines after it then
                // overwrite the id fields.
                Mapper.Map(this, message);

                // Ids come from the selected objects, not from the scalar PatientsEmployerId,
                // GroupInsuranceId and InsurerId properties. With no selection the sent id is null
                // even if the scalar held a value, and employer and group plan IDs are sent as
                // strings while the insurer ID stays a nullable long.
                message.PatientsEmployerId = (PatientEmployer != null) ? PatientEmployer.ID.ToString() : null;
                message.GroupInsuranceId = (GroupInsurance != null) ? GroupInsurance.ID.ToString() : null;
                message.InsurerId = (Insurer != null) ? Insurer.ID : (long?)null;
                // The change message identifies the record by InsuranceId, which overrides any
                // WorkmansCompId that the mapping copied.
                message.WorkmansCompId = InsuranceId;

                messages = new List<IMessage> { message };
            }
            else
            {
                // The add message carries no WorkmansCompId assignment; it gets only what
                // Mapper.Map copies plus the three lookup ids.
                var message = new AddWorkmansCompensationInjury();

                Mapper.Map(this, message);

                message.PatientsEmployerId = (PatientEmployer != null) ? PatientEmployer.ID.ToString() : null;
                message.GroupInsuranceId = (GroupInsurance != null) ? GroupInsurance.ID.ToString() : null;
                message.InsurerId = (Insurer != null) ? Insurer.ID : (long?)null;

                messages = new List<IMessage> { message };
            }

            // Exactly one message is sent, so only the first response is inspected.
            MessageService.Execute(messages.ToArray()).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // On success the event tells other parts of the patient workspace that the
                    // workers' comp data changed, and then the screen closes.
                    EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId, AlternateResourceData.WorkmanComp));
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    // The response code is the resource key; GetString returns null when the key
                    // is absent, so an unknown code yields a notification with no message text.
                    var msgKey = res[0].ResponseCode;
                    RaiseErrorNotification(this.ToString(), PatientInsuranceErrorStrings.ResourceManager.GetString(msgKey));
                }
                // Completion is signalled after both success and failure, once the response has
                // been handled.
                DefaultCommandCompletedObserver.OnCompleted();
            });


        }

        protected override void AddSiteValidationRules()
        {
           
        }

        /// <summary>
        /// Group plans whose name or number contain the text (EmployerGroupInsurance/Search).
        /// </summary>
        private void OnGroupInsuranceSearch(AutoCompleteSearchCommandArgs args)
        {
            // Search text is taken from the autocomplete arguments, and the matching items are
            // handed to SearchResults.Fill with the collection this command feeds.
            SearchResults.Fill(DataQueryService.GetDataItems<EmployerGroupInsurance>("EmployerGroupInsurance", "Search", SearchResults.Text(args)), args, GroupInsuranceSearchResults);
        }

        /// <summary>
        /// Employers whose name or abbreviation match the text (Employer/Search).
        /// </summary>
        private void OnEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            // Same pattern as the group plan search, with the Employer query and
            // EmployerSearchResults as the target.
            SearchResults.Fill(DataQueryService.GetDataItems<Employer>("Employer", "Search", SearchResults.Text(args)), args, EmployerSearchResults);
        }

        /// <summary>
        /// Insurers whose name, long name, tax id or control number match the text (Insurer/Search).
        /// </summary>
        private void OnInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            // Same pattern again, differing only in entity type, query name and target collection.
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }
    }
}
