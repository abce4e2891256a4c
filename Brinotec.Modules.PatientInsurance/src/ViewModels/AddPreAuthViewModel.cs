/*
 * Backs a form that creates a prior authorization or edits an existing one, along with its
 * authorization contacts and additional authorized days or visits. Initialize reads the navigation
 * parameters and picks one of four modes from whether a patient id and an authorization id are
 * present. It then fills the reference lists, and the loaded record if there is one, from combined
 * observables. Contacts and visits are typed into child view models, copied into models,
 * registered with CrudManager and shown in collections. ExecuteDefaultCommand turns
 * CrudManager.AddedModels into command messages, sends them through MessageService and, on
 * success, publishes a change event and navigates away. A property-changed handler keeps the
 * inpatient and outpatient flags and HasStatusChanged in step with the bound ids.
 */
#region Imports

using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.Validators;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Brinotec.Client.Infrastructure.Events;
using Microsoft.Practices.Prism;

#endregion

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)] 

    public partial class AddPreAuthViewModel : PatientScopedEditViewModel
    {
        /// <summary>
        /// Status id of the authorization loaded through the PriorAuthorization setter. The
        /// property-changed handler compares AuthorizationStatusId against it to decide
        /// HasStatusChanged.
        /// </summary>
        private string statusId;
        /// <summary>
        /// Backing field for HasStatusChanged. The handler only ever sets it to true; only the
        /// constructor sets it to false.
        /// </summary>
        private bool hasStatusChanged;

        /// <summary>
        /// Builds the validator, the CrudManager, the child entry view models, every command and
        /// the empty collections. The form starts in grid mode with the inpatient type selected and
        /// nothing disabled.
        /// </summary>
        public AddPreAuthViewModel()
        {
            // Checks this view model's own fields through Validate. Contact and visit entries are
            // checked separately, through the child view models' IsViewModelValid in the save
            // methods.
            Validator = new AddPreAuthViewModelValidator();

            // Collects each contact and visit saved during this session. ExecuteDefaultCommand
            // reads its AddedModels to build the outgoing messages, so an entry that never reaches
            // AddOrUpdateModel is never sent.
            CrudManager = new ModelCrudManager<string>();

            // The two child view models hold the fields of the contact and visit entry forms. The
            // open methods clear them by mapping a new model in, and the save methods copy them
            // back out into the selected model.
            ContactViewModel = new AuthorizationContactViewModel();
            VisitViewModel = new AdditionalDaysAuthorizedViewModel();

            // Date bounds for the date pickers. MaxDateValue is taken once from the current day
            // here and is not refreshed later.
            MinDateValue = new DateTime(1870, 12, 31);
            MaxDateValue = DateTime.Today;

            IsEnabled = true;
            IsPatientInContext = false;
            // Inpatient is the starting type. The handler attached below switches these two flags
            // when AuthorizationTypeId changes.
            IsTypeInpatient = true;
            IsTypeOutpatient = false;
            HasStatusChanged = false;


            IsExistingPriorAuth = false;
            IsNewPreAuthNoPatient = false;

            // Grid mode: the contact and visit lists are shown and neither entry form is open. The
            // toggle methods switch these three flags together, so exactly one of them is true.
            ReadGrid = true;
            ContactDataEntry = false;
            VisitDataEntry = false;

            ContactSwitchGridsCommand = new DelegateCommand(OnContactSwitchGrid);
            VisitSwitchGridsCommand = new DelegateCommand(OnVisitSwitchGrid);

            OpenAddContactCommand = new DelegateCommand(OnOpenAddContact);
            OpenAddVisitCommand = new DelegateCommand(OnOpenAddVisit);

            SaveContactCommand = new DelegateCommand(OnSaveContact);
            SaveVisitCommand = new DelegateCommand(OnSaveVisit);

            SearchPatientCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnSearchPatientCommand);
            SelectedPatientCommand = new DelegateCommand<PatientSearch>(OnSelectedPatient);
            
            InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnInsurerSearchCommand);
            InsurerSelectedItemCommand = new DelegateCommand<Insurer>(OnInsurerSelectedItemCommand);

            PatientSearchResults = new ObservableCollection<PatientSearch>();
            InsurerSearchResults = new ObservableCollection<Insurer>();

            // The save methods add to these same instances rather than replacing them, so anything
            // bound to them keeps seeing new entries.
            AuthorizationContacts = new ObservableCollection<AuthorizationContact>();
            AdditionalDaysAuthorized = new ObservableCollection<AdditionalDaysAuthorized>();


            // The handler is attached after the defaults above are assigned, so those assignments
            // do not run it. From here on every property change passes through it, including
            // changes raised while Mapper.Map writes into this view model.
            this.PropertyChanged += AddPreAuthViewModelPropertyChanged;

        }

        /// <summary>
        /// Command messages built by the latest save. ExecuteDefaultCommand replaces the list on
        /// each save and sends its contents as one batch.
        /// </summary>
        public List<IMessage> Messages { get; set; }

        #region View Model Properties

        #region CrudManager Manager

        public ModelCrudManager<string> CrudManager { get; set; }

        #endregion

        #region Enabled

        private bool isEnabled;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                this.RaisePropertyChanged(() => IsEnabled);
            }
        }
        #endregion
        #region HasStatusChanged

        public bool HasStatusChanged
        {
            get { return hasStatusChanged; }
            set
            {
                hasStatusChanged = value;
                this.RaisePropertyChanged(() => HasStatusChanged);
            }
        }
        #endregion
        #region Existing Prior Authorization
        private bool isExistingPriorAuth;

        public bool IsExistingPriorAuth
        {
            get { return isExistingPriorAuth; }
            set
            {
                isExistingPriorAuth = value;
                this.RaisePropertyChanged(() => IsExistingPriorAuth);
            }
        }        
        #endregion
        #region Patient In Context

        private bool isPatientInContext;

        public bool IsPatientInContext
        {
            get { return isPatientInContext; }
            set
            {
                isPatientInContext = value;
                this.RaisePropertyChanged(() => IsPatientInContext);
            }
        }
        
        #endregion
        #region Is New Prior Authorization Without Patient in Context

        private bool isNewPreAuthNoPatient;
        public bool IsNewPreAuthNoPatient
        {
            get { return isNewPreAuthNoPatient; }
            set
            {
                isNewPreAuthNoPatient = value;
                this.RaisePropertyChanged(() => IsNewPreAuthNoPatient);
            }
        }        
        #endregion
         
        #region Back Button

        private bool canGoBack;
        public bool CanGoBack
        {
            get { return canGoBack; }
            set
            {
                canGoBack = value;
                this.RaisePropertyChanged(() => CanGoBack);
            }
        }
        #endregion

        #region Prior Authorization

        /// <summary>
        /// Write-only entry point for loading a stored authorization; the value must not be null,
        /// since its members are read directly. Mapper.Map copies members onto this view model, and
        /// each mapped setter raises a notification and reruns Validate. Days are applied before
        /// visits, so when both counts are present the visits count wins. For example,
        /// AuthorizedDays 3 with AuthorizedVisits 7 leaves NumberOfAuthorizations at 7.
        /// </summary>
        public PriorAuthorization PriorAuthorization
        {
            set
            {
                Mapper.Map(value, this);

                if (value.AuthorizedDays.HasValue)
                {
                    this.NumberOfAuthorizations = value.AuthorizedDays.Value;
                }

                if (value.AuthorizedVisits.HasValue)
                {
                    this.NumberOfAuthorizations = value.AuthorizedVisits.Value;
                }

                // The loaded status id becomes the baseline for HasStatusChanged. When the record
                // has no status, the baseline keeps its previous value.
                if (value.AuthorizationStatus != null)
                {
                    statusId = value.AuthorizationStatus.Id;
                }
            }
        }
        #endregion

        #region Selected Patient for Look Up

        private PatientSearch selectedPatient;
        /// <summary>
        /// Each selection reruns validation. OnSelectedPatient can set this back to null when the
        /// chosen patient is not registered in the current division.
        /// </summary>
        public PatientSearch SelectedPatient
        {
            get { return selectedPatient; }
            set
            {
                selectedPatient = value;
                this.RaisePropertyChanged(() => SelectedPatient);
                Validate();
            }
        }
        #endregion

        #region Selected Insurance Company for Look Up

        private Insurer insuranceCompany;         
        /// <summary>
        /// Insurer chosen from the lookup. When it is set, a new authorization message takes its ID
        /// as InsuranceCompanyId, overriding any mapped value.
        /// </summary>
        public Insurer InsuranceCompany
        {
            get { return insuranceCompany; }
            set
            {
                insuranceCompany = value;
                this.RaisePropertyChanged(()=>InsuranceCompany);
                Validate();
            }
        }
        
        #endregion

        #region Authorization Contacts

        private AuthorizationContactViewModel contactViewModel;
        public AuthorizationContactViewModel ContactViewModel
        {
            get
            {
                return contactViewModel;
            }
            set
            {
                contactViewModel = value;
                RaisePropertyChanged(() => ContactViewModel);
            }
        }

        #endregion

        #region Additional Visits Authorized
        private AdditionalDaysAuthorizedViewModel visitViewModel;

        public AdditionalDaysAuthorizedViewModel VisitViewModel
        {
            get
            {
                return visitViewModel;
            }
            set
            {
                visitViewModel = value;
                RaisePropertyChanged(() => VisitViewModel);
            }
        }

        #endregion

        #region Selected Authorization Contact

        /// <summary>
        /// Contact being edited in the entry form. OnOpenAddContact replaces it with a new
        /// instance, and OnSaveContact fills that same instance and registers it.
        /// </summary>
        private AuthorizationContact selectedAuthorizationContact;
        public AuthorizationContact SelectedAuthorizationContact
        {
            get { return selectedAuthorizationContact; }
            set
            {
                selectedAuthorizationContact = value;
                this.RaisePropertyChanged(() => SelectedAuthorizationContact);
            }
        }
        #endregion
      
        #region Selected Additional Days Authorized

        /// <summary>
        /// Visit entry being edited. OnOpenAddVisit replaces it with a new instance, and
        /// OnSaveVisit fills that same instance and registers it.
        /// </summary>
        private AdditionalDaysAuthorized selectedAdditionalDaysAuthorized;
        public AdditionalDaysAuthorized SelectedAdditionalDaysAuthorized
        {
            get { return selectedAdditionalDaysAuthorized; }
            set
            {
                selectedAdditionalDaysAuthorized = value;
                this.RaisePropertyChanged(() => SelectedAdditionalDaysAuthorized);
            }
        }
      
        #endregion

        #region Min and Max Dates for Search

        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

        #endregion

        #region Status List

        /// <summary>
        /// Filled from reference data in Initialize, in the same callback that applies the loaded
        /// record.
        /// </summary>
        private List<ReferenceData> statusList;
        public List<ReferenceData> StatusList
        {
            get { return statusList; }
            set
            {
                statusList = value;
                this.RaisePropertyChanged(() => StatusList);
            }
        }
        #endregion

        #region Type List

        private List<ReferenceData> typeList;
        public List<ReferenceData> TypeList
        {
            get { return typeList; }
            set
            {
                typeList = value;
                this.RaisePropertyChanged(() => TypeList);
            }
        }
        #endregion

        #region Authorization Contacts Observable Collection

        private ObservableCollection<AuthorizationContact> authorizationContacts;

        public ObservableCollection<AuthorizationContact> AuthorizationContacts
        {
            get { return authorizationContacts; }
            set
            {
                authorizationContacts = value;
                RaisePropertyChanged(() => AuthorizationContacts);
            }
        }
       
        #endregion
        #region Patient Search Results Observable Collection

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
        #endregion

        #region Insurer Search Results Observable Collection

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

        #region Additional Visits Observable Collection

        private ObservableCollection<AdditionalDaysAuthorized> additionalDaysAuthorized;

        public ObservableCollection<AdditionalDaysAuthorized> AdditionalDaysAuthorized
        {
            get { return additionalDaysAuthorized; }
            set
            {
                additionalDaysAuthorized = value;
                RaisePropertyChanged(() => AdditionalDaysAuthorized);
            }
        }
      
        #endregion

        #endregion

        #region Subscription & Busy Flag

        private IDisposable subscription;

        #endregion

        #region Commands

        public ICommand SearchPatientCommand { get; private set; }
        public ICommand SelectedPatientCommand { get; private set; }
        public ICommand InsurerSearchCommand { get; private set; }

        public ICommand ContactSwitchGridsCommand { get; private set; }
        public ICommand VisitSwitchGridsCommand { get; private set; }

        public ICommand OpenAddContactCommand { get; private set; }
        public ICommand OpenAddVisitCommand { get; private set; }

        public ICommand SaveContactCommand { get; private set; }
        public ICommand SaveVisitCommand { get; private set; }
        public ICommand InsurerSelectedItemCommand { get; private set; }
      
        #endregion

        #region Commands Methods

        /// <summary>
        /// A null selection is ignored. For a patient whose record is not active in the signed-in
        /// division, an error notification is raised and SelectedPatient is cleared once the dialog
        /// is closed, which empties the lookup. An active patient passes through with no further
        /// action.
        /// </summary>
        private void OnSelectedPatient(PatientSearch patientSearch)
        {
            if (patientSearch == null)
            {
                return;
            }
            // RecordIsActive is checked against the current division's id in text form.
            var divisionId = AppContext.CurrentDivision.ID.ToString();

            if (!patientSearch.RecordIsActive(divisionId))
            {
                ErrorNotificationRequest.Raise(new Confirmation
                {
                    Title = "Patient does not have HRN",
                    Content = "The selected patient is not registered at the division you are currently logged into."
                }, conf =>
                {
                    SelectedPatient = null;
                });
            }
            else
            {
                return;
            }

        }
      
        private void OnInsurerSelectedItemCommand(Insurer item)
        {
            var id = item.ID;
        }
    
        /// <summary>
        /// Switches between the lists and the contact entry form, choosing the branch from ReadGrid
        /// alone. Calling it while either entry form is open therefore closes that form and returns
        /// to the grid. Opening clears SetDefaultFocus. Closing restores grid mode, refreshes the
        /// three mode flags and recomputes the focus.
        /// </summary>
        private void OnContactSwitchGrid()
        {
            if (ReadGrid == true)
            {
                ReadGrid = false;
                ContactDataEntry = true;
                VisitDataEntry = false;
                SetDefaultFocus = false;
            }
            else
            {
                ReadGrid = true;
                ContactDataEntry = false;
                VisitDataEntry = false;


                // Each mode flag is set to its opposite and then back, which raises two change
                // notifications. The final value is unchanged, but bound elements receive a change
                // they would not get from assigning the same value once.
                bool isExistingPriorAuthTemp = IsExistingPriorAuth;  // toggle so that view is refreshed
                IsExistingPriorAuth = !IsExistingPriorAuth;
                IsExistingPriorAuth = isExistingPriorAuthTemp;

                bool isPatientInContextTemp = IsPatientInContext;
                IsPatientInContext = !IsPatientInContext;
                IsPatientInContext = isPatientInContextTemp;

                bool newPrivateAuthTemp = IsNewPreAuthNoPatient;
                IsNewPreAuthNoPatient = !IsNewPreAuthNoPatient;
                IsNewPreAuthNoPatient = newPrivateAuthTemp;

                // Default focus is restored only when neither the new-without-patient flag nor the
                // existing-authorization flag is set. For example, a new authorization with a
                // patient in context has both flags false, which gives true.
                SetDefaultFocus = IsNewPreAuthNoPatient == false && IsExistingPriorAuth == false;
            }
        }
       
        /// <summary>
        /// Same switch as the contact toggle, but it opens the visit entry form. Because it shares
        /// ReadGrid with the contact toggle, calling either toggle while any entry form is open
        /// returns to the grid.
        /// </summary>
        private void OnVisitSwitchGrid()
        {
            if (ReadGrid == true)
            {
                ReadGrid = false;
                ContactDataEntry = false;
                VisitDataEntry = true;
                SetDefaultFocus = false;
            }
            else
            {
                ReadGrid = true;
                ContactDataEntry = false;
                VisitDataEntry = false;


                bool isExistingPriorAuthTemp = IsExistingPriorAuth;  // toggle so that view is refreshed
                IsExistingPriorAuth = !IsExistingPriorAuth;
                IsExistingPriorAuth = isExistingPriorAuthTemp;

                bool isPatientInContextTemp = IsPatientInContext;
                IsPatientInContext = !IsPatientInContext;
                IsPatientInContext = isPatientInContextTemp;

                bool newPrivateAuthTemp = IsNewPreAuthNoPatient;
                IsNewPreAuthNoPatient = !IsNewPreAuthNoPatient;
                IsNewPreAuthNoPatient = newPrivateAuthTemp;

                SetDefaultFocus = IsNewPreAuthNoPatient == false && IsExistingPriorAuth == false;
            }
        }


        /// <summary>
        /// Starts a new contact. Mapping an empty model into ContactViewModel clears any values
        /// left over from the previous entry before the form opens. This expects grid mode, because
        /// the toggle that follows opens the form only when ReadGrid is true.
        /// </summary>
        private void OnOpenAddContact()
        {
            SelectedAuthorizationContact = new AuthorizationContact();
            Mapper.Map(SelectedAuthorizationContact, ContactViewModel);
            OnContactSwitchGrid();
        }
        
        /// <summary>
        /// Starts a new visit entry in the same way. The empty model clears VisitViewModel before
        /// the toggle opens the visit form.
        /// </summary>
        private void OnOpenAddVisit()
        {
            SelectedAdditionalDaysAuthorized = new AdditionalDaysAuthorized();
            Mapper.Map(SelectedAdditionalDaysAuthorized, VisitViewModel);
            OnVisitSwitchGrid();
        }
     
        /// <summary>
        /// While the contact form fails its own validation, nothing happens and the form stays
        /// open. Otherwise the entered values are copied into the selected model, which is
        /// registered, added to the list, and then the form closes. Each save adds a new list
        /// entry.
        /// </summary>
        private void OnSaveContact()
        {
            if (ContactViewModel.IsViewModelValid()){
              
                // The map runs before registration, so the model holds the entered values when it
                // is handed to CrudManager.
                Mapper.Map(ContactViewModel, SelectedAuthorizationContact);

                CrudManager.AddOrUpdateModel(SelectedAuthorizationContact);
                AuthorizationContacts.Add(SelectedAuthorizationContact);

                OnContactSwitchGrid();
            }
        }

        /// <summary>
        /// Mirrors OnSaveContact for visits. An invalid visit form stays open, and a valid one is
        /// copied into the selected model, registered, listed and closed.
        /// </summary>
        private void OnSaveVisit()
        {
            if (VisitViewModel.IsViewModelValid())
            {
                Mapper.Map(VisitViewModel, SelectedAdditionalDaysAuthorized);

                CrudManager.AddOrUpdateModel(SelectedAdditionalDaysAuthorized);
                AdditionalDaysAuthorized.Add(SelectedAdditionalDaysAuthorized);
                
                OnVisitSwitchGrid();
            }
        }
   
        #endregion

        #region For Number of Visits

        /// <summary>
        /// IsTypeInpatient and IsTypeOutpatient decide which count of a visit entry becomes
        /// NumberOfAuthorizations when messages are built. For inpatient, they also decide whether
        /// AdmissionVisitDate is set from EncounterDate.
        /// </summary>
        private bool isTypeInpatient;
        public bool IsTypeInpatient
        {
            get { return isTypeInpatient; }
            set
            {
                isTypeInpatient = value;
                this.RaisePropertyChanged(() => IsTypeInpatient);
            }
        }

        private bool isTypeOutpatient;
        public bool IsTypeOutpatient
        {
            get { return isTypeOutpatient; }
            set
            {
                isTypeOutpatient = value;
                this.RaisePropertyChanged(() => IsTypeOutpatient);
            }
        }
     
        #endregion     

        #region Grid vs Entry

        /// <summary>
        /// ReadGrid, ContactDataEntry and VisitDataEntry together describe the view mode. The
        /// constructor and the toggle methods always leave exactly one of the three true.
        /// </summary>
        public bool ReadGrid
        {
            get { return readGrid; }
            set
            {
                readGrid = value;
                this.RaisePropertyChanged(() => ReadGrid);
            }
        }

        private bool readGrid;


        public bool ContactDataEntry
        {
            get { return contactDataEntry; }
            set
            {
                contactDataEntry = value;
                this.RaisePropertyChanged(() => ContactDataEntry);
            }
        }

        private bool contactDataEntry;

        public bool VisitDataEntry
        {
            get { return visitDataEntry; }
            set
            {
                visitDataEntry = value;
                this.RaisePropertyChanged(() => VisitDataEntry);
            }
        }

        private bool visitDataEntry;

        #endregion
        
        #region Navigation

        /// <summary>
        /// Reads PriorAuthorizationId from the navigation parameters and picks a mode from it and
        /// PatientId. With both ids, an existing authorization is edited, the patient comes from
        /// the workspace tiles, and a save returns to the workspace. With only the authorization
        /// id, the patient is taken from the loaded record and a save goes back. With only a
        /// patient, a new authorization is made for that patient. With neither, the patient is
        /// chosen in the form.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // IsBusy stays true until the chosen subscription first emits and its callback clears
            // it.
            IsBusy = true;

            // Assigning through the property raises a change notification and runs Validate.
            PriorAuthorizationId = navigationContext.Parameters["PriorAuthorizationId"];
  
            // The patient comes from the open workspace tiles. When no tile is open for PatientId,
            // the lookup yields null.
            if ((!string.IsNullOrEmpty(PatientId)) 
                && (!string.IsNullOrEmpty(PriorAuthorizationId)))
            {
                // Have a Prior Authorization Selected, Patient in Context, Show Edit Mode Default
                // Going back should return to the workspace

                var patient = (PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId))
                    ? PatientWorkspaceService.OpenPatientTiles[PatientId]
                    : null;
               
                // With CanGoBack false, a successful save calls ResetPatientWorkspace instead of
                // GoBack.
                CanGoBack = false; 

                // CombineLatest emits once every source has produced a value. It passes a list of
                // the latest values in source order: index 0 is the status list, 1 the type list
                // and 2 the authorization. Any later emission from a source runs the callback
                // again.
                Observable.CombineLatest<object>(
                    Ref.AuthorizationStatus,
                    Ref.AuthorizationType,
                    DataQueryService.GetDataItem<PriorAuthorization>("PriorAuthorization", PriorAuthorizationId, true, 5)
                    )
                    .Subscribe(x =>
                    {
                        // Existing authorizations open with editing disabled. BeginDirtyTracking
                        // runs after the record and patient are applied, and IsDirty is cleared at
                        // the end, so the form starts out clean after the load.
                        IsEnabled = false;
                        StatusList = x[0] as List<ReferenceData>;
                        TypeList = x[1] as List<ReferenceData>;
                        PriorAuthorization = x[2] as PriorAuthorization;
                        SelectedPatient = patient.ConvertToPatientSearch();
                        IsPatientInContext = true;
                        BeginDirtyTracking();
                        IsBusy = false;
                        SetDefaultFocus = false;
                        IsExistingPriorAuth = true;
                        IsDirty = false;
                    });
            }
            else if (!string.IsNullOrEmpty(PriorAuthorizationId))
            {
                // Have a Prior Authorization Selected, No Patient in Context, Show Edit Mode Default
                // Going back should return to where we were
                
                CanGoBack = true;  
                
                Observable.CombineLatest<object>(
                    Ref.AuthorizationStatus,
                    Ref.AuthorizationType,
                    DataQueryService.GetDataItem<PriorAuthorization>("PriorAuthorization", PriorAuthorizationId, true, 5)
                    )
                    .Subscribe(x =>
                    {
                        IsEnabled = false;
                        StatusList = x[0] as List<ReferenceData>;
                        TypeList = x[1] as List<ReferenceData>;
                        PriorAuthorization = x[2] as PriorAuthorization; 
                        // This branch has no workspace patient, so the patient comes from the
                        // loaded record itself. Only ID, Name and DateOfBirth are copied into the
                        // search model.
                        var patient1 = (x[2] as PriorAuthorization).Patient;

                        SelectedPatient = new PatientSearch {ID = patient1.ID, Name = patient1.Name, DateOfBirth = patient1.DateOfBirth};

                        IsPatientInContext = true;
                        BeginDirtyTracking();
                        IsBusy = false;     
                        SetDefaultFocus = false;
                        IsExistingPriorAuth = true;
                        IsDirty = false;
                    });
            }
            else if (!string.IsNullOrEmpty(PatientId))
            {
                // Don't have a Prior Authorization Selected, Patient In Context, Show Read Default
                // Going back should return to the workspace

                var patient = (PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId))
                    ? PatientWorkspaceService.OpenPatientTiles[PatientId]
                    : null;

                CanGoBack = false;          

                // There is no record to load, so only the two reference lists are combined, again
                // indexed 0 and 1. The form opens enabled, with default focus set and the context
                // patient already selected.
                Observable.CombineLatest(
                    Ref.AuthorizationStatus,
                    Ref.AuthorizationType
                    )
                    .Subscribe(x =>
                    {
                        StatusList = x[0] as List<ReferenceData>;
                        TypeList = x[1] as List<ReferenceData>;
                        SelectedPatient = patient.ConvertToPatientSearch();
                        IsPatientInContext = true;
                        IsExistingPriorAuth = false;                        
                        IsEnabled = true;
                        BeginDirtyTracking();
                        IsBusy = false;
                        SetDefaultFocus = true;                      
                    });
            }
            else
            {
                // Don't have a Prior Authorization Selected, Patient Not in Context, Show Read Default
                // Going back should return to where we were

                CanGoBack = true;         

                // With neither id present, IsNewPreAuthNoPatient marks the mode in which the
                // patient is picked through the lookup. CanGoBack is true, so a save returns to
                // the previous view.
                Observable.CombineLatest(
                    Ref.AuthorizationStatus,
                    Ref.AuthorizationType)
                    .Subscribe(x =>
                    {
                        StatusList = x[0] as List<ReferenceData>;
                        TypeList = x[1] as List<ReferenceData>;
                        IsExistingPriorAuth = false;
                        IsEnabled = true;
                        BeginDirtyTracking();
                        IsBusy = false;
                        SetDefaultFocus = false;
                        IsNewPreAuthNoPatient = true;
                        IsDirty = false;
                    });
            }
        }
       
        /// <summary>
        /// An unchanged form simply leaves. A changed form that fails Validate stays open and
        /// nothing is sent. Otherwise one of two batches is built. With an authorization id, there
        /// is one add message per new contact or visit plus a status-change message. Without one, a
        /// single AddPriorAuthorization carries nested contact and visit lists.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (IsDirty)
            {
                if (Validate())
                {
                    if (!string.IsNullOrEmpty(PriorAuthorizationId))
                    {
                        Messages = new List<IMessage>();

                        // Each message is built from the stored model it belongs to, so every
                        // added contact or visit is sent with its own fields.
                        foreach (var model in CrudManager.AddedModels)
                        {
                            var item = model as object;

                            // Models are told apart by the short name of their runtime type, so
                            // only instances of exactly these two types are turned into messages.
                            if (item.GetType().Name == "AuthorizationContact")
                            {
                                var msg = new AddAuthorizationContact();
                                Mapper.Map(item as AuthorizationContact, msg);
                                // ParentId ties each added item to the existing authorization, and
                                // PatientId is the context patient.
                                msg.ParentId = PriorAuthorizationId;
                                msg.PatientId = PatientId;
                                Messages.Add(msg);

                            }

                            if (item.GetType().Name == "AdditionalDaysAuthorized")
                            {
                                var msg = new AddAdditionalDaysAuthorized();
                                var visit = item as AdditionalDaysAuthorized;
                                Mapper.Map(visit, msg);
                                msg.ParentId = PriorAuthorizationId;
                                msg.PatientId = PatientId;
                                // Days are used for inpatient and visits for outpatient. When both
                                // flags are true and both counts are set, the visits check runs
                                // last and wins. For example, inpatient with 4 days and no visits
                                // count gives NumberOfAuthorizations 4. Outpatient with only a
                                // days count leaves the mapped value.
                                if (visit.NumberOfDaysAuthorized != null && IsTypeInpatient)
                                {
                                    msg.NumberOfAuthorizations =
                                        visit.NumberOfDaysAuthorized.Value;
                                }
                                if (visit.NumberOfVisitsAuthorized != null && IsTypeOutpatient)
                                {
                                    msg.NumberOfAuthorizations =
                                        visit.NumberOfVisitsAuthorized.Value;
                                }  
                                Messages.Add(msg); 
                            }
                            
                        }
                        // Added after all contacts and visits on every save of an existing
                        // authorization, whether or not HasStatusChanged is set. The explicit
                        // assignments set the id, status and notes regardless of what Mapper.Map
                        // wrote.
                        var msg2 = new ChangePriorAuthorizationStatus();
                        Mapper.Map(this, msg2);
                        msg2.PriorAuthorizationId = this.PriorAuthorizationId;
                        msg2.AuthorizationStatusId = this.AuthorizationStatusId;
                        msg2.EncounterNotes = this.EncounterNotes;
                        Messages.Add(msg2);
                    }
                    else
                    {
                        // New authorization: the view model's fields are mapped onto the message,
                        // and the explicit assignments below then override the insurer, patient
                        // and admission date.
                        var message = new AddPriorAuthorization();
                        Mapper.Map(this, message);

                        if (InsuranceCompany != null)
                        {
                            // Copied only when an insurer is selected; otherwise the mapped value
                            // stays.
                            message.InsuranceCompanyId = InsuranceCompany.ID; 
                        }

                        if (SelectedPatient != null)
                        {
                            message.PatientId = SelectedPatient.ID; // PatientId is used when adding in context.
                        } // because SelectedPatient could either be Patient in Context or there is no Patient in
                        // context, and "SelectedPatient" fields will be disabled.  If SelectedPatient is null,
                        // SOMETHING went wrong.

                        if (IsTypeInpatient)
                        {
                            // For inpatient, the admission date is overwritten with the encounter
                            // date, replacing any mapped value.
                            message.AdmissionVisitDate = message.EncounterDate;
                        }

                        var auth = new List<AddAuthorizationContact>();
                        var visits = new List<AddAdditionalDaysAuthorized>();

                        foreach (var model in CrudManager.AddedModels)
                        {
                            if (model.GetType().Name == "AuthorizationContact")
                            {

                                var msg = model as AuthorizationContact;

                                var message1 = new AddAuthorizationContact();

                                Mapper.Map(msg, message1);
                                // Nested items carry no ParentId because the authorization does
                                // not exist yet. This PatientId is the context patient, which is
                                // null or empty in lookup mode, while the parent message takes
                                // SelectedPatient.ID.
                                message1.PatientId = PatientId;

                                auth.Add(message1); 
                            }

                            if (model.GetType().Name == "AdditionalDaysAuthorized")
                            {
                                var msg = model as AdditionalDaysAuthorized;

                                var message2 = new AddAdditionalDaysAuthorized();

                                Mapper.Map(msg, message2);
                                message2.PatientId = PatientId;

                                // The count comes from this stored model, so every visit keeps
                                // its own count.
                                if (msg.NumberOfDaysAuthorized != null && IsTypeInpatient)
                                {
                                    message2.NumberOfAuthorizations =
                                        msg.NumberOfDaysAuthorized.Value;
                                }
                                if (msg.NumberOfVisitsAuthorized != null && IsTypeOutpatient)
                                {
                                    message2.NumberOfAuthorizations =
                                        msg.NumberOfVisitsAuthorized.Value;
                                }

                                visits.Add(message2);
                            }
                        }

                        message.Contacts = auth;
                        message.Visits = visits;

                        // The nested lists travel inside this one message, so the batch has a
                        // single entry.
                        Messages = new List<IMessage> { message };
                    } 

                    // Sends the batch, and the callback handles the responses. CanGoBack, set by
                    // Initialize, decides where a successful save returns.
                    MessageService.Execute(Messages.ToArray()).Subscribe(res =>
                    {
                        // Only the first response is checked: when a command of the batch fails, the
                        // command service rolls the batch back and returns that failure alone.
                        if (res[0].ResponseType == ResponseType.Success)
                        {   
                            // Outside lookup mode the event's patient id is PatientId; in lookup
                            // mode it falls back to SelectedPatient.ID. KeepAlive is cleared
                            // before navigating away.
                            EventAggregator.Publish(new PatientPriorAuthorizationChangedEvent { PatientId = !String.IsNullOrWhiteSpace(PatientId) ? PatientId : SelectedPatient.ID });
                            KeepAlive = false;

                            if (CanGoBack)
                            {
                                this.GoBack();
                            }
                            else
                            {
                                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                            }
                        }
                        else
                        {
                            var responseCode = res[0].ResponseCode;
                            // The response code is used as a key into the module's error resource
                            // strings. With no matching key, GetString returns null and the
                            // notification shows no message text.
                            var errorMessage = PatientInsuranceErrorStrings.ResourceManager.GetString(responseCode);

                            RaiseErrorNotification(ToString(),
                                errorMessage,
                                null);

                        }

                        // Completion is signalled after either outcome, but only once a response
                        // has arrived.
                        DefaultCommandCompletedObserver.OnCompleted();

                    });
                }
            }
            else
            {
                // An unchanged form is released and closed without sending anything.
                KeepAlive = false;
                this.GoBack();
            }
        }

        /// <summary>
        /// Also used as the title of the error notification raised on a failed save.
        /// </summary>
        public override string ToString()
        {
            return "Add Prior Authorization";
        }

        /// <summary>
        /// Describes this form for the pending-task list. The subject and display name use
        /// PatientId, and the query carries PriorAuthorizationId, the same parameter Initialize
        /// reads, only when it is not null.
        /// </summary>
        protected override PendingTaskNavigationItem PendingTaskItem
        {
            get
            {
                UriQuery query = null;

                if (PriorAuthorizationId != null)
                {
                    query = new UriQuery
                                {
                                    {
                                        "PriorAuthorizationId", PriorAuthorizationId
                                        }
                                };
                }


                var item = new PendingTaskNavigationItem
                              {
                                  Subject = PatientId,
                                  Context = "PatientWorkspace",
                                  DisplayName = ("Add Preauth [" + PatientId + "]"),
                                  NavigationView = "AddPreAuthView",
                                  Query = query
                              };

                return item;
            }
        }

        #endregion

        #region Notes For Status == Pending/Denied

        /// <summary>
        /// Each setter in this group stores the value, raises a notification and reruns Validate.
        /// Loading a record through Mapper.Map therefore revalidates once for every member it
        /// writes.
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


        public string PriorAuthorizationId
        {

            get
            {
                return _PriorAuthorizationId;
            }
            set
            {
                _PriorAuthorizationId = value;
                RaisePropertyChanged(() => PriorAuthorizationId);
                Validate();
            }
        }

        public DateTime EncounterDate
        {
            get
            {
                return _EncounterDate;
            }
            set
            {
                _EncounterDate = value;
                RaisePropertyChanged(() => EncounterDate);
                Validate();
            }
        }
        public DateTime? AdmissionVisitDate
        {
            get
            {
                return _AdmissionVisitDate;
            }
            set
            {
                _AdmissionVisitDate = value;
                RaisePropertyChanged(() => AdmissionVisitDate);
                Validate();
            }
        }
        /// <summary>
        /// Its change notification drives the inpatient and outpatient flags in
        /// AddPreAuthViewModelPropertyChanged.
        /// </summary>
        public string AuthorizationTypeId
        {
            get
            {
                return _AuthorizationTypeId;
            }
            set
            {
                _AuthorizationTypeId = value;
                RaisePropertyChanged(() => AuthorizationTypeId);
                Validate();
            }
        }
        public string InsuranceCompanyId
        {
            get
            {
                return _InsuranceCompanyId;
            }
            set
            {
                _InsuranceCompanyId = value;
                RaisePropertyChanged(() => InsuranceCompanyId);
                Validate();
            }
        }
        public DateTime? AuthorizationDate
        {
            get
            {
                return _AuthorizationDate;
            }
            set
            {
                _AuthorizationDate = value;
                RaisePropertyChanged(() => AuthorizationDate);
                Validate();
            }
        }
        public string AuthorizationNumber
        {
            get
            {
                return _AuthorizationNumber;
            }
            set
            {
                _AuthorizationNumber = value;
                RaisePropertyChanged(() => AuthorizationNumber);
                Validate();
            }
        }
        /// <summary>
        /// Set from the loaded days or visits by the PriorAuthorization setter, with visits taking
        /// precedence.
        /// </summary>
        public int? NumberOfAuthorizations
        {
            get
            {
                return _NumberOfAuthorizations;
            }
            set
            {
                _NumberOfAuthorizations = value;
                RaisePropertyChanged(() => NumberOfAuthorizations);
                Validate();
            }
        }
        public string ServiceCategory
        {
            get
            {
                return _ServiceCategory;
            }
            set
            {
                _ServiceCategory = value;
                RaisePropertyChanged(() => ServiceCategory);
                Validate();
            }
        }
        /// <summary>
        /// Compared with statusId in the property-changed handler, and sent explicitly in the
        /// status-change message.
        /// </summary>
        public string AuthorizationStatusId
        {
            get
            {
                return _AuthorizationStatusId;
            }
            set
            {
                _AuthorizationStatusId = value;
                RaisePropertyChanged(() => AuthorizationStatusId);
                Validate();
            }
        }
        /// <summary>
        /// Sent explicitly in the status-change message for an existing authorization.
        /// </summary>
        public string EncounterNotes
        {
            get
            {
                return _EncounterNotes;
            }
            set
            {
                _EncounterNotes = value;
                RaisePropertyChanged(() => EncounterNotes);
                Validate();
            }
        }

        private string _MessageId;
        private string _PriorAuthorizationId;
        DateTime _EncounterDate;
        DateTime? _AdmissionVisitDate;
        private string _AuthorizationTypeId;
        private string _InsuranceCompanyId;
        DateTime? _AuthorizationDate;
        private string _AuthorizationNumber;
        private int? _NumberOfAuthorizations;
        private string _ServiceCategory;
        private string _AuthorizationStatusId;
        private string _EncounterNotes;



        /// <summary>
        /// A type of "IP" sets the inpatient flags and tells VisitViewModel it is not outpatient;
        /// "OP" does the reverse. Any other non-null type changes nothing, and null sets only
        /// IsTypeInpatient. A status that differs from statusId sets HasStatusChanged. For example,
        /// after loading status "A", picking "B" gives true, and picking "A" again leaves it true.
        /// </summary>
        private void AddPreAuthViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AuthorizationTypeId")
            {
                if (AuthorizationTypeId != null)
                {
                    if (AuthorizationTypeId == ("IP"))
                    {
                        IsTypeInpatient = true;
                        IsTypeOutpatient = false;
                        VisitViewModel.IsOutpatient = false;
                    }
                    if (AuthorizationTypeId == ("OP"))
                    {
                        IsTypeOutpatient = true;
                        IsTypeInpatient = false;
                        VisitViewModel.IsOutpatient = true;
                    }
                }
                else
                {
                    IsTypeInpatient = true;
                }
            }
            if (e.PropertyName == "AuthorizationStatusId")
            {
                if (AuthorizationStatusId != statusId)
                {
                    HasStatusChanged = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Patients whose name, HRN or SSN match the text (Patients/Search).
        /// </summary>
        private void OnSearchPatientCommand(AutoCompleteSearchCommandArgs args)
        {
            // Takes the search text from args, queries the Patients Search data items, and hands
            // the query, args and PatientSearchResults to SearchResults.Fill.
            SearchResults.Fill(DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", SearchResults.Text(args)), args, PatientSearchResults);
        }

        /// <summary>
        /// Insurers whose name, long name, tax id or control number match the text (Insurer/Search).
        /// </summary>
        private void OnInsurerSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            // Same as the patient search, but for the Insurer Search items, with
            // InsurerSearchResults as the target.
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }
    }
}
