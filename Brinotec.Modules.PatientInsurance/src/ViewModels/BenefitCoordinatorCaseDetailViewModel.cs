/*
 * Drives the screen for creating or editing a benefit coordinator case and its list of
 * applications. Initialize picks one of four load paths from CaseId and PatientId, loads the
 * reference lists, maps any stored case onto this view model, and then starts tracking changes.
 * The add, edit, submit and change-status forms all bind to one CaseApplicationViewModel. Each
 * form's save handler maps the values back onto SelectedCaseApplication and records the
 * application with CrudManager. ExecuteDefaultCommand then turns the case fields and CrudManager's
 * added and updated applications into messages for MessageService. Initialize has to run before
 * the forms are used, and the save command comes last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// Detail view for adding or editing a benefit coordinator case and its applications
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class BenefitCoordinatorCaseDetailViewModel : PatientScopedEditViewModel
    {
        /// <summary>
        /// Rebuilt from scratch on every save in ExecuteDefaultCommand. In both save paths the case
        /// message is the first entry, so the first response reports on the case itself.
        /// </summary>
        public List<IMessage> Messages { get; set; }

        /// <summary>
        /// Collects the applications saved through the forms since the view loaded.
        /// ExecuteDefaultCommand reads AddedModels to build add messages and UpdatedModels to build
        /// submit or status-change messages.
        /// </summary>
        public ModelCrudManager<string> CrudManager = new ModelCrudManager<string>();

        /// <summary>
        /// ID of the loaded case, captured by the Case setter. It becomes the ID of the
        /// ChangeBenefitCoordinatorCase message, while CaseId supplies the integer case key given
        /// to new applications.
        /// </summary>
        private string parentUid;
        /// <summary>
        /// Working copy that every application form binds to. Edits reach SelectedCaseApplication
        /// only when a save handler maps this copy back with AutoMapper.
        /// </summary>
        private CaseApplicationViewModel applicationViewModel;
        /// <summary>
        /// The application the open form works on. It is a fresh instance when adding, and a member
        /// of CaseApplications when editing, submitting or changing status.
        /// </summary>
        private CaseApplication selectedCaseApplication;
        private PatientSearch selectedPatient;
        private Person assignedTo;
        private Person assignedBy;
        private Person completedBy;
        /// <summary>
        /// Chooses what a successful save does: return to the previous view when true, or reset the
        /// patient workspace when false.
        /// </summary>
        private bool canGoBack;
        private IDisposable subscription;

        private ObservableCollection<PatientSearch> patientSearchResults;
        private ObservableCollection<Person> assignedToSearchResults;
        private ObservableCollection<Person> assignedBySearchResults;
        private ObservableCollection<Person> completedBySearchResults;
        private ObservableCollection<Person> personReceivingSearchResults;
        private ObservableCollection<Person> submittedBySearchResults;
        private ObservableCollection<CaseApplication> caseApplications;
        private List<ReferenceData> applicationTypes;
        private List<ReferenceData> overallStatusList;
        private List<ReferenceData> statusList;
        private List<ReferenceData> caseTypes;
        private List<ReferenceData> submittedViaList;
        /// <summary>
        /// Distinguishes the two uses of the submit form: true for a status change, false for a
        /// submission. The submit save handler copies it onto the application, and that choice
        /// later selects the message type.
        /// </summary>
        private bool isChangeApplicationStatus = false;
        /// <summary>
        /// These flags record how Initialize opened the view. IsAddCase marks a new case,
        /// IsPatientInContext is set once a patient is known, IsExistingCase once a stored case has
        /// loaded, and IsNewCaseNoPatient only for a new case started without a patient.
        /// </summary>
        private bool isAddCase = false;
        private bool isPatientInContext = false;
        private bool isExistingCase = false;
        private bool isNewCaseNoPatient = false;
        /// <summary>
        /// True while the submit form is open for a submission, false while it is open for a status
        /// change.
        /// </summary>
        private bool isStartingSubmit;
        /// <summary>
        /// Visibility of the submit/change-status form and of the add/edit form. Each is cleared by
        /// its own save and cancel handlers.
        /// </summary>
        private bool showSubmittApplication;
        private bool showAddApplication;

        /// <summary>
        /// Initialize a new instance of BenefitCoordinatorCaseDetailViewModel
        /// </summary>
        public BenefitCoordinatorCaseDetailViewModel()
        {
            this.Validator = new BenefitCoordinatorCaseDetailViewModelValidator();
            
            // One working copy serves every application form; each time a form opens, the current
            // application's values are mapped into it.
            this.ApplicationViewModel = new CaseApplicationViewModel();

            // Bounds for the eligibility date pickers. The upper bound is today's date, taken once
            // at construction. Because the part is exported as shared, later uses of the same
            // instance keep that date.
            this.MinEligibilityDate = new DateTime(1870, 12, 31);
            this.MaxEligibilityDate = DateTime.Today;
            this.ShowAddApplication = false;
            this.ShowSubmittApplication = false;
            this.IsChangeApplicationStatus = false;
            this.IsAddCase = false;
            this.IsPatientInContext = false;
            this.IsExistingCase = false;
            this.IsNewCaseNoPatient = false;
            this.IsStartingSubmit = false;
            this.SetDefaultFocus = false;
            this.SetSecondaryFocus = false;
            // Each autocomplete box has its own search command and its own results collection, so
            // a search in one box never replaces the suggestions shown in another.
            this.PatientSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPatientSearch);
            this.AssignedToSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnAssignedToSearch);
            this.AssignedBySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnAssignedBySearch);
            this.CompletedBySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnCompletedBySearch);
            this.PersonReceivingSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPersonReceivingSearch);
            this.SubmittedBySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnSubmittedBySearch);
            // These run when a person box's selection changes. A selected entry whose Id is null
            // clears the bound person.
            this.PersonAssignedToSelectedItemCommand = new DelegateCommand<Person>(OnPersonAssignedToSelectedItemCommand);
            this.PersonAssignedBySelectedItemCommand = new DelegateCommand<Person>(OnPersonAssignedBySelectedItemCommand);
            this.PersonCompletedSelectedItemCommand = new DelegateCommand<Person>(OnPersonCompletedSelectedItemCommand);
            this.PersonReceivingToSelectedItemCommand = new DelegateCommand<Person>(OnPersonReceivingToSelectedItemCommand);
            this.PersonSubmittedByToSelectedItemCommand = new DelegateCommand<Person>(OnPersonSubmittedByToSelectedItemCommand);
            this.PatientSelectedCommand = new DelegateCommand<PatientSearch>(OnPatientSelected);
            // The per-row commands receive the row's application as their parameter. The add, save
            // and cancel commands work on SelectedCaseApplication instead.
            this.SubmittApplicationCommand = new DelegateCommand<CaseApplication>(OnSubmittApplication);
            this.ChangeApplicationStatusCommand = new DelegateCommand<CaseApplication>(OnChangeApplicationStatus);
            this.EditCaseApplicationCommand = new DelegateCommand<CaseApplication>(OnEditCaseApplicationCommand);
            this.AddCaseApplicationCommand = new DelegateCommand(OnAddCaseApplicationCommand);
            this.SaveCaseApplicationCommand = new DelegateCommand(OnSaveCaseApplicationCommand);
            this.CancelCaseApplicationCommand = new DelegateCommand(OnCancelCaseApplicationCommand);
            this.SaveSubmittApplicationCommand = new DelegateCommand(OnSaveSubmittApplicationCommand);
            this.CancelSubmittApplicationCommand = new DelegateCommand(OnCancelSubmittApplicationCommand);

            // The collections start empty, so bindings see lists rather than null before
            // Initialize loads anything.
            this.PatientSearchResults = new ObservableCollection<PatientSearch>();
            this.AssignedToSearchResults = new ObservableCollection<Person>();
            this.AssignedBySearchResults = new ObservableCollection<Person>();
            this.CompletedBySearchResults = new ObservableCollection<Person>();
            this.PersonReceivingSearchResults = new ObservableCollection<Person>();
            this.SubmittedBySearchResults = new ObservableCollection<Person>();
            this.CaseApplications = new ObservableCollection<CaseApplication>();
        }

        public CaseApplicationViewModel ApplicationViewModel
        {
            get { return this.applicationViewModel; }
            set
            {
                this.applicationViewModel = value;
                RaisePropertyChanged(() => ApplicationViewModel);
            }
        }

        public CaseApplication SelectedCaseApplication
        {
            get { return this.selectedCaseApplication; }
            set
            {
                this.selectedCaseApplication = value;
                RaisePropertyChanged(() => SelectedCaseApplication);
                // Setting the application revalidates the whole view model, as most setters here
                // do.
                this.Validate();
            }
        }

        public PatientSearch SelectedPatient
        {
            get { return this.selectedPatient; }
            set
            {
                this.selectedPatient = value;
                RaisePropertyChanged(() => SelectedPatient);
                this.Validate();
            }
        }

        /// <summary>
        /// Write-only. Takes a loaded case, keeps its ID in parentUid, and lets AutoMapper copy its
        /// values onto this view model according to the mapping configuration. This is how the
        /// fields in the Properties region get their stored values.
        /// </summary>
        public BenefitCoordinatorCase Case
        {
            set
            {
                this.parentUid = value.ID;
                AutoMapper.Mapper.Map(value, this);
            }
        }

        public Person AssignedTo
        {
            get { return this.assignedTo; }
            set
            {
                this.assignedTo = value;
                RaisePropertyChanged(() => AssignedTo);
                this.Validate();
            }
        }

        public Person AssignedBy
        {
            get { return this.assignedBy; }
            set
            {
                this.assignedBy = value;
                RaisePropertyChanged(() => AssignedBy);
                this.Validate();
            }
        }

        public Person CompletedBy
        {
            get { return this.completedBy; }
            set
            {
                this.completedBy = value;
                RaisePropertyChanged(() => CompletedBy);
                this.Validate();
            }
        }

        public bool CanGoBack
        {
            get { return this.canGoBack; }
            set
            {
                this.canGoBack = value;
                RaisePropertyChanged(() => CanGoBack);
            }
        }

        /// <summary>
        /// Navigation parameter. When it is non-empty for an existing case, Initialize opens the
        /// add-application form once loading has finished.
        /// </summary>
        public string BenefitCasesAction { get; set; }

        public DateTime MinEligibilityDate { get; set; }
        public DateTime MaxEligibilityDate { get; set; }

        public ICommand PatientSearchCommand { get; set; }

        public ICommand AssignedToSearchCommand { get; set; }

        public ICommand AssignedBySearchCommand { get; set; }

        public ICommand CompletedBySearchCommand { get; set; }

        public ICommand PersonReceivingSearchCommand { get; set; }

        public ICommand SubmittedBySearchCommand { get; set; }

        public ICommand PatientSelectedCommand { get; set; }

        public ICommand ChangeApplicationStatusCommand { get; set; }

        public ICommand CancelSubmittApplicationCommand { get; set; }

        public ICommand CancelCaseApplicationCommand { get; set; }

        public ICommand SaveSubmittApplicationCommand { get; set; }
        
        public ICommand SaveCaseApplicationCommand { get; set; }
        
        public ICommand SubmittApplicationCommand { get; set; }
        
        public ICommand AddCaseApplicationCommand { get; set; }
        
        public ICommand EditCaseApplicationCommand { get; set; }
        
        public ICommand PersonAssignedToSelectedItemCommand { get; set; }

        public ICommand PersonAssignedBySelectedItemCommand { get; set; }

        public ICommand PersonCompletedSelectedItemCommand { get; set; }

        public ICommand PersonReceivingToSelectedItemCommand { get; set; }

        public ICommand PersonSubmittedByToSelectedItemCommand { get; set; }

        private void OnPatientSelected(PatientSearch patientSearch)
        {
            // Cleared selections and entries without an ID are ignored.
            if (patientSearch == null || patientSearch.ID == null)
                return;

            //Check if valid HRN
            if (!patientSearch.RecordIsActive(this.AppContext.CurrentDivision.ID.ToString()))
            {
                // Raised when the patient has no active record at the current division. The
                // callback clears SelectedPatient once the notification is dismissed, which also
                // revalidates.
                this.ErrorNotificationRequest.Raise(new Confirmation { Title = "Patient does not have HRN", Content = "The selected patient is not registered at the division you are currently logged into." },
                    conf =>
                    {
                        SelectedPatient = null;
                        return;
                    });
            }
        }

        private void OnCancelSubmittApplicationCommand()
        {
            // Closes the submit form without mapping the working copy back, so its edits are
            // dropped. The obtained date that was set to today on the model when the form opened
            // remains.
            this.ShowSubmittApplication = false;
            base.SetSecondaryFocus = false;
            // Default focus returns only when both a patient and a stored case are in context. For
            // example, a new case for a patient (true and false) yields false.
            base.SetDefaultFocus = this.IsPatientInContext && this.IsExistingCase;
            // Re-announced so that bindings depending on it refresh after the form closes.
            this.RaisePropertyChanged(() => this.IsNewCaseNoPatient);
        }
        
        private void OnCancelCaseApplicationCommand()
        {
            // A new application that was never saved is simply dropped, because only the save
            // handler adds it to CaseApplications.
            this.ShowAddApplication = false;
            base.SetSecondaryFocus = false;
            base.SetDefaultFocus = this.IsPatientInContext && this.IsExistingCase;
            this.RaisePropertyChanged(() => this.IsNewCaseNoPatient);
        }
        
        private void OnPersonAssignedToSelectedItemCommand(Person item)
        {
            // Choosing an entry without an Id clears the assignee, so the box does not keep the
            // previous person.
            if (item.Id == null)
                this.AssignedTo = null;
        }

        private void OnPersonAssignedBySelectedItemCommand(Person item)
        {
            if (item.Id == null)
                this.AssignedBy = null;
        }

        private void OnPersonCompletedSelectedItemCommand(Person item)
        {
            if (item.Id == null)
                this.CompletedBy = null;
        }

        private void OnPersonReceivingToSelectedItemCommand(Person item)
        {
            // The receiving and submitted-by boxes belong to the application form, so they clear
            // fields on the working copy rather than on this view model.
            if (item.Id == null)
                this.ApplicationViewModel.PersonReceivingApplication = null;
        }

        private void OnPersonSubmittedByToSelectedItemCommand(Person item)
        {
            if (item.Id == null)
                this.ApplicationViewModel.SubmittedBy = null;
        }

        private void OnChangeApplicationStatus(CaseApplication caseApplication)
        {
            // Opens the shared submit form in change-status mode, filled from the chosen row, with
            // the submission fields hidden.
            if (caseApplication != null)
            {
                SelectedCaseApplication = caseApplication;
                // Written onto the model before mapping, so the form shows today's date. The
                // change stays on the row even if the form is cancelled.
                SelectedCaseApplication.DateApplicationObtained = DateTime.Today;
                this.ApplicationViewModel.ShowSubmitFields = false;
                AutoMapper.Mapper.Map(SelectedCaseApplication, this.ApplicationViewModel);
                ApplicationViewModel.IsChangeStatus = true;
                base.SetSecondaryFocus = false;
                
                // IsStartingSubmit false and IsChangeApplicationStatus true mark this form as a
                // status change, which the submit save handler copies onto the application.
                this.IsStartingSubmit = false;
                this.ShowSubmittApplication = true;
                this.IsChangeApplicationStatus = true;
            }
        }

        private void OnSubmittApplication(CaseApplication caseApplication)
        {
            if (caseApplication != null)
            {
                // Opens the same form for a submission, with today's obtained date written onto
                // the row first.
                SelectedCaseApplication = caseApplication;
                SelectedCaseApplication.DateApplicationObtained = DateTime.Today;
                AutoMapper.Mapper.Map(SelectedCaseApplication, this.ApplicationViewModel);
                // Set after the mapping, so the submission fields are visible whatever the mapping
                // wrote.
                this.ApplicationViewModel.ShowSubmitFields = true;
                // The chained assignment clears both the form's IsChangeStatus and this view
                // model's IsChangeApplicationStatus.
                ApplicationViewModel.IsChangeStatus = IsChangeApplicationStatus = false;
                this.ShowSubmittApplication = true;
                base.SetSecondaryFocus = false;
                this.IsStartingSubmit = true;
            }
        }

        private void OnEditCaseApplicationCommand(CaseApplication caseApplication)
        {
            // Edits an existing row without copying it. Saving therefore writes into the same
            // instance that CaseApplications holds, and no date is changed here.
            SelectedCaseApplication = caseApplication;
            AutoMapper.Mapper.Map(SelectedCaseApplication, this.ApplicationViewModel);
            this.ShowAddApplication = true;
            // The add/edit form takes secondary focus; the submit form leaves it off.
            base.SetSecondaryFocus = true;
        }
        
        private void OnAddCaseApplicationCommand()
        {
            // A new application starts with today's obtained date and joins CaseApplications only
            // when it is saved.
            this.SelectedCaseApplication = new CaseApplication();
            this.SelectedCaseApplication.DateApplicationObtained = DateTime.Today;
            AutoMapper.Mapper.Map(SelectedCaseApplication, this.ApplicationViewModel);
            this.ShowAddApplication = true;
            base.SetSecondaryFocus = true;
        }
        
        private void OnSaveCaseApplicationCommand()
        {
            // While the form is invalid nothing happens and the form stays open.
            if (this.ApplicationViewModel.IsViewModelValid())
            {
                // Writes the form onto the row and records it with CrudManager. The row is
                // appended only when it is not already listed, so an edited row is not duplicated.
                AutoMapper.Mapper.Map(this.ApplicationViewModel, SelectedCaseApplication);
                this.CrudManager.AddOrUpdateModel(SelectedCaseApplication);
                if (!this.CaseApplications.Contains(SelectedCaseApplication))
                    this.CaseApplications.Add(SelectedCaseApplication);

                this.ShowAddApplication = false;
                // Both flags are re-announced so their bindings refresh before focus is
                // reassigned.
                this.RaisePropertyChanged(() => this.IsPatientInContext);
                this.RaisePropertyChanged(() => this.IsExistingCase);
                base.SetSecondaryFocus = false;
                base.SetDefaultFocus = this.IsPatientInContext && this.IsExistingCase;
                this.RaisePropertyChanged(() => this.IsNewCaseNoPatient);
            }
        }
        
        private void OnSaveSubmittApplicationCommand()
        {
            // Returns early only when the overall status is empty and the form is also invalid.
            // With an overall status chosen, the save goes ahead whatever the validation result.
            if (string.IsNullOrEmpty(this.ApplicationViewModel.OverallStatusOfApplicationId) && !this.ApplicationViewModel.IsViewModelValid())
                return;

            // Stamps the row with the form's mode. ExecuteDefaultCommand uses this stamp to choose
            // between ChangeApplicationStatus and SubmitCaseApplication.
            AutoMapper.Mapper.Map(this.ApplicationViewModel, this.SelectedCaseApplication);
            this.SelectedCaseApplication.IsChangeStatus = this.IsChangeApplicationStatus;

            // Recorded with CrudManager for a status change, or for a row that already has an ID.
            // Submitting a row without an ID writes the values onto the model but records nothing
            // here.
            if (this.IsChangeApplicationStatus || SelectedCaseApplication.ID != null)
                this.CrudManager.AddOrUpdateModel(this.SelectedCaseApplication);

            // Removing and reinserting the same instance at its own index raises
            // collection-changed notifications, so bound lists redraw the row. For example, a row
            // at index 2 is removed and put back at index 2.
            var app = SelectedCaseApplication; 
            var index = this.CaseApplications.IndexOf(SelectedCaseApplication);
            this.CaseApplications.RemoveAt(index);
            this.CaseApplications.Insert(index, app);

            this.ShowSubmittApplication = false;
            this.RaisePropertyChanged(() => this.IsPatientInContext);
            this.RaisePropertyChanged(() => this.IsExistingCase);
            base.SetSecondaryFocus = false;
            base.SetDefaultFocus = this.IsPatientInContext && this.IsExistingCase;
            this.RaisePropertyChanged(() => this.IsNewCaseNoPatient);
        }

        public ObservableCollection<PatientSearch> PatientSearchResults
        {
            get { return this.patientSearchResults; }
            set
            {
                this.patientSearchResults = value;
                RaisePropertyChanged(() => PatientSearchResults);
            }
        }

        public ObservableCollection<Person> AssignedToSearchResults
        {
            get { return this.assignedToSearchResults; }
            set
            {
                this.assignedToSearchResults = value;
                RaisePropertyChanged(() => AssignedToSearchResults);
            }
        }

        public ObservableCollection<Person> AssignedBySearchResults
        {
            get { return this.assignedBySearchResults; }
            set
            {
                this.assignedBySearchResults = value;
                RaisePropertyChanged(() => AssignedBySearchResults);
            }
        }

        public ObservableCollection<Person> CompletedBySearchResults
        {
            get { return this.completedBySearchResults; }
            set
            {
                this.completedBySearchResults = value;
                RaisePropertyChanged(() => CompletedBySearchResults);
            }
        }

        public ObservableCollection<Person> PersonReceivingSearchResults
        {
            get { return this.personReceivingSearchResults; }
            set
            {
                this.personReceivingSearchResults = value;
                RaisePropertyChanged(() => PersonReceivingSearchResults);
            }
        }

        public ObservableCollection<Person> SubmittedBySearchResults
        {
            get { return this.submittedBySearchResults; }
            set
            {
                this.submittedBySearchResults = value;
                RaisePropertyChanged(() => SubmittedBySearchResults);
            }
        }

        public ObservableCollection<CaseApplication> CaseApplications
        {
            get { return this.caseApplications; }
            set
            {
                //set CanChangeStatus property when a case is submitted
                foreach(var app in value)
                {
                    // Runs only when a whole collection is assigned, for example through the Case
                    // mapping. Rows that already have a SubmittedBy get CanChangeStatus, while
                    // rows added later with Add are not passed through this loop.
                    if (app.SubmittedBy != null)
                        app.CanChangeStatus = true;
                }

                this.caseApplications = value; 
                RaisePropertyChanged("CaseApplications");
            }
        }

        public List<ReferenceData> ApplicationTypes
        {
            get { return this.applicationTypes; }
            set
            {
                this.applicationTypes = value;
                RaisePropertyChanged(() => ApplicationTypes);
            }
        }

        public List<ReferenceData> OverallStatusList
        {
            get { return this.overallStatusList; }
            set
            {
                this.overallStatusList = value;
                RaisePropertyChanged(() => OverallStatusList);
            }
        }

        public List<ReferenceData> StatusList
        {
            get { return this.statusList; }
            set
            {
                this.statusList = value;
                RaisePropertyChanged(() => StatusList);
            }
        }

        public List<ReferenceData> CaseTypes
        {
            get { return this.caseTypes; }
            set
            {
                this.caseTypes = value;
                RaisePropertyChanged(() => CaseTypes);
            }
        }

        public List<ReferenceData> SubmittedViaList
        {
            get { return this.submittedViaList; }
            set
            {
                this.submittedViaList = value;
                RaisePropertyChanged(() => SubmittedViaList);
            }
        }

        public bool IsChangeApplicationStatus
        {
            get { return isChangeApplicationStatus; }
            set
            {
                isChangeApplicationStatus = value;
                RaisePropertyChanged(() => IsChangeApplicationStatus);
            }
        }

        public bool IsAddCase
        {
            get { return isAddCase; }
            set
            {
                isAddCase = value;
                RaisePropertyChanged(() => IsAddCase);
            }
        }

        public bool IsPatientInContext
        {
            get { return isPatientInContext; }
            set
            {
                isPatientInContext = value;
                RaisePropertyChanged(() => IsPatientInContext);
            }
        }

        public bool IsExistingCase
        {
            get { return isExistingCase; }
            set
            {
                isExistingCase = value;
                RaisePropertyChanged(() => IsExistingCase);
            }
        }

        public bool IsNewCaseNoPatient
        {
            get { return isNewCaseNoPatient; }
            set
            {
                isNewCaseNoPatient = value;
                RaisePropertyChanged(() => IsNewCaseNoPatient);
            }
        }

        public bool IsStartingSubmit
        {
            get { return isStartingSubmit; }
            set
            {
                isStartingSubmit = value;
                RaisePropertyChanged(() => IsStartingSubmit);
            }
        }

        public bool ShowSubmittApplication
        {
            get { return showSubmittApplication; }
            set 
            { 
                showSubmittApplication = value;
                RaisePropertyChanged(() => ShowSubmittApplication);
            }
        }

        public bool ShowAddApplication
        {
            get { return showAddApplication; }
            set
            {
                showAddApplication = value;
                RaisePropertyChanged(() => ShowAddApplication);
            }
        }
        

        /// <summary>
        /// Initialize the view, based on whether this is a new case or an existing case
        /// </summary>
        /// <param name="navigationContext">NavigationContext (aka Navigation Parameters)</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The branch below is chosen from PatientId and CaseId. Both set means an existing
            // case with a patient. Only CaseId means an existing case whose patient comes from the
            // case. Only PatientId means a new case for that patient. Neither means a new case
            // without a patient.
            base.Initialize(navigationContext);

            // Stays busy until the chosen load's completion callback clears it.
            this.IsBusy = true;

            this.CaseId = navigationContext.Parameters["CaseId"];
            this.BenefitCasesAction = navigationContext.Parameters["BenefitCasesAction"];
            // Reset here; the branches set it to true where there is no open patient tile to
            // return to.
            this.CanGoBack = false;

            if (!string.IsNullOrEmpty(this.PatientId) && !string.IsNullOrEmpty(this.CaseId))
            {
                //---Existing Case with Patient
                this.IsAddCase = false;

                // Uses the patient's open workspace tile when one exists.
                var patient = this.PatientWorkspaceService.OpenPatientTiles.ContainsKey(this.PatientId) ?
                                    this.PatientWorkspaceService.OpenPatientTiles[this.PatientId] :
                                        null;
                if(patient == null)
                {
                    //Show "Go Back" button
                    this.CanGoBack = true;

                    // Without an open tile, the banner is queried and applied when it arrives,
                    // independently of the case load below.
                    this.DataQueryService.GetDataItem<PatientBanner>("PatientBanner", this.PatientId)
                        .Subscribe(this.SetSelectedPatient);
                }
                else
                {
                    SetSelectedPatient(patient);
                }

                //Load case type info and drop down data setup
                Observable
                    .CombineLatest(
                        Ref.Status,
                        Ref.CaseType,
                        Ref.PatientApplicationType,
                        Ref.OverallStatusOfApplication,
                        Ref.ApplicationSubmittedVia,
                        this.DataQueryService.GetDataItems<BenefitCoordinatorCase>("BenefitCoordinatorCase")
                            .Where(bencase => bencase.CaseId == this.CaseId),
                        (statuses, casetypes, applicationtypes, overallstatus, submittedvia, bencase) =>
                                                                new
                                                                {
                                                                    Statuses = statuses,
                                                                    CaseTypes = casetypes,
                                                                    ApplicationTypes = applicationtypes,
                                                                    OverallStatusList = overallstatus,
                                                                    SubmittedVia = submittedvia,
                                                                    Case = bencase
                                                                })
                    .Subscribe(xlist =>
                    {
                        // CombineLatest yields a combined value only after every reference list
                        // and the filtered case stream have each produced one, and again whenever
                        // any of them produces another. Each value reassigns all lists, and "as"
                        // turns any other collection type into null.
                        StatusList = xlist.Statuses as List<ReferenceData>;
                        CaseTypes = xlist.CaseTypes as List<ReferenceData>;
                        ApplicationTypes = xlist.ApplicationTypes as List<ReferenceData>;
                        OverallStatusList = xlist.OverallStatusList as List<ReferenceData>;
                        SubmittedViaList = xlist.SubmittedVia as List<ReferenceData>;
                        // The Case setter maps the stored case onto this view model.
                        Case = xlist.Case;
                    },
                    () =>
                    {
                        // Runs once the combined sequence completes. Only then is the case marked
                        // existing, the optional add form opened and tracking started, so the
                        // loaded values are assigned before either tracker begins.
                        this.IsExistingCase = true;

                        if (!string.IsNullOrEmpty(this.BenefitCasesAction))
                            OnAddCaseApplicationCommand();

                        this.ApplicationViewModel.BeginTracking();

                        base.BeginDirtyTracking();

                        this.IsBusy = false;

                        // An existing case starts with focus on the default field.
                        SetDefaultFocus = true;
                    });
            }
            else if(!string.IsNullOrEmpty(this.CaseId))
            {
                //Case with no patient
                this.IsAddCase = false;
                // No patient workspace is involved here, so a save returns to the previous view.
                this.CanGoBack = true;
                
                //Load case type info and drop down data setup
                Observable
                    .CombineLatest(
                        Ref.Status,
                        Ref.CaseType,
                        Ref.PatientApplicationType,
                        Ref.OverallStatusOfApplication,
                        Ref.ApplicationSubmittedVia,
                        this.DataQueryService.GetDataItems<BenefitCoordinatorCase>("BenefitCoordinatorCase")
                            .Where(bencase => bencase.CaseId == this.CaseId),
                        (statuses, casetypes, applicationtypes, overallstatus, submittedvia, bencase) =>
                                                                new
                                                                {
                                                                    Statuses = statuses,
                                                                    CaseTypes = casetypes,
                                                                    ApplicationTypes = applicationtypes,
                                                                    OverallStatusList = overallstatus,
                                                                    SubmittedVia = submittedvia,
                                                                    Case = bencase
                                                                })
                    .Subscribe(xlist =>
                    {
                        StatusList = xlist.Statuses as List<ReferenceData>;
                        CaseTypes = xlist.CaseTypes as List<ReferenceData>;
                        ApplicationTypes = xlist.ApplicationTypes as List<ReferenceData>;
                        OverallStatusList = xlist.OverallStatusList as List<ReferenceData>;
                        SubmittedViaList = xlist.SubmittedVia as List<ReferenceData>;
                        Case = xlist.Case;

                        var bencase = xlist.Case;
                        // The patient is built from the loaded case's ID, name and date of birth.
                        // This runs on every combined value, so a later value replaces it.
                        SelectedPatient = new PatientSearch { ID = bencase.Patient.ID, Name = bencase.Patient.Name, DateOfBirth = bencase.Patient.DateOfBirth };
                    },
                    () =>
                    {
                        // Counts as in patient context because the patient came from the case.
                        this.IsPatientInContext = true;
                        this.IsExistingCase = true;

                        if (!string.IsNullOrEmpty(this.BenefitCasesAction))
                            OnAddCaseApplicationCommand();

                        this.ApplicationViewModel.BeginTracking();

                        base.BeginDirtyTracking();

                        this.IsBusy = false;

                        SetDefaultFocus = true;
                    });
            }
            else if (!string.IsNullOrEmpty(this.PatientId))
            {
                //--New Case for Patient
                this.IsAddCase = true;

                // The patient comes from the open workspace tile, if there is one.
                var patient = this.PatientWorkspaceService.OpenPatientTiles.ContainsKey(this.PatientId) ?
                                    this.PatientWorkspaceService.OpenPatientTiles[this.PatientId] :
                                        null;

                Observable
                    .CombineLatest(
                        Ref.Status,
                        Ref.CaseType,
                        Ref.PatientApplicationType,
                        Ref.OverallStatusOfApplication,
                        Ref.ApplicationSubmittedVia,
                        (statuses, casetypes, applicationtypes, overallstatus, submittedvia) =>
                                                                new
                                                                {
                                                                    Statuses = statuses,
                                                                    CaseTypes = casetypes,
                                                                    ApplicationTypes = applicationtypes,
                                                                    OverallStatusList = overallstatus,
                                                                    SubmittedVia = submittedvia
                                                                })
                    .Subscribe(xList =>
                    {
                        // Only the reference lists are loaded, since there is no stored case yet.
                        StatusList = xList.Statuses as List<ReferenceData>;
                        CaseTypes = xList.CaseTypes as List<ReferenceData>;
                        ApplicationTypes = xList.ApplicationTypes as List<ReferenceData>;
                        OverallStatusList = xList.OverallStatusList as List<ReferenceData>;
                        SubmittedViaList = xList.SubmittedVia as List<ReferenceData>;

                        //Apply Health Record Number
                        var hrn = patient != null ? patient.HealthRecordNumbers
                            .FirstOrDefault(h => h.Facility.Id.Equals(this.AppContext.CurrentDivision.ID.ToString())) : null;

                        // The first health record number whose facility ID equals the current
                        // division's ID is applied with SetHRN before the patient is converted
                        // into a search entry.
                        if (hrn != null)
                            patient.SetHRN(hrn);
                        
                        SelectedPatient = patient.ConvertToPatientSearch();
                    },
                    () =>
                    {
                        // A new case is not existing, but its patient is known.
                        this.IsBusy = false;
                        this.IsExistingCase = false;
                        this.IsPatientInContext = true;

                        // AssignedBy defaults to the logged-in user; the add-case save copies its
                        // Id into AssignedById.
                        this.AssignedBy = new Person { Id = this.AppContext.CurrentUser.Id, Name = this.AppContext.CurrentUser.Name };

                        this.ApplicationViewModel.BeginTracking();

                        base.BeginDirtyTracking();

                        // New cases start without default focus.
                        SetDefaultFocus = false;
                    });
            }
            else
            {
                //--New Case without patient
                this.IsAddCase = true;
                this.CanGoBack = true;

                // This CombineLatest overload takes the sources as a list and yields an IList in
                // the same order. Index 0 is Status, 1 CaseType, 2 PatientApplicationType, 3
                // OverallStatusOfApplication and 4 ApplicationSubmittedVia, so adding or
                // reordering a source shifts every index below.
                Observable
                    .CombineLatest(
                        Ref.Status,
                        Ref.CaseType,
                        Ref.PatientApplicationType,
                        Ref.OverallStatusOfApplication,
                        Ref.ApplicationSubmittedVia
                    )
                    .Subscribe(xList =>
                    {
                        StatusList = xList[0] as List<ReferenceData>;
                        CaseTypes = xList[1] as List<ReferenceData>;
                        ApplicationTypes = xList[2] as List<ReferenceData>;
                        OverallStatusList = xList[3] as List<ReferenceData>;
                        SubmittedViaList = xList[4] as List<ReferenceData>;
                    },
                    () =>
                    {
                        this.IsBusy = false;
                        this.IsExistingCase = false;
                        this.IsPatientInContext = false;

                        this.AssignedBy = new Person { Id = this.AppContext.CurrentUser.Id, Name = this.AppContext.CurrentUser.Name };

                        this.ApplicationViewModel.BeginTracking();

                        base.BeginDirtyTracking();

                        SetDefaultFocus = false;
                        // This completion callback is the only place that sets IsNewCaseNoPatient.
                        this.IsNewCaseNoPatient = true;
                    });
            }
        }

        private void SetSelectedPatient(PatientBanner pat)
        {
            // Applies an open tile or a loaded banner as the selected patient. The first health
            // record number at the current division, if any, is set on it, it is converted to a
            // search entry, and the patient is marked as in context.
            var hrn = pat != null ? pat.HealthRecordNumbers
                .Where(h => h.Facility.Id.Equals(this.AppContext.CurrentDivision.ID.ToString()))
                .FirstOrDefault() : null;

            if (hrn != null) 
                pat.SetHRN(hrn);

            SelectedPatient = pat.ConvertToPatientSearch();

            this.IsPatientInContext = true;
        }

        /// <summary>
        /// Main execution point, saves the case.
        /// Sends ChangeBenefitCoordinatorCase with the application messages for an existing case, or AddBenefitCoordinatorCase for a new case.
        /// On success publishes PatientBenefitCasesChangedEvent and goes back or resets the patient workspace.
        /// If nothing has changed, goes back.
        /// </summary>
        /// <param name="obj">Not used</param>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // Only a changed view is saved; an unchanged one goes straight back.
            if (IsDirty)
            {
                // When validation fails, nothing is sent and the view stays open.
                if (Validate())
                {
                    // Update path. The segment of CaseId after the first "||" is parsed as the
                    // integer case key for new applications, so "BC||42" gives 42. CaseId
                    // therefore has to contain the separator.
                    if (!string.IsNullOrEmpty(this.CaseId))
                    {
                        //Update Case
                        var id = this.CaseId.Split(new string[] { "||" }, StringSplitOptions.None)[1];
                        var changeBenCaseMessage = new ChangeBenefitCoordinatorCase();
                        // AutoMapper copies the matching case fields onto the message. The ID is
                        // then replaced with parentUid, and CompletedById is taken from the
                        // selected person when there is one.
                        AutoMapper.Mapper.Map(this, changeBenCaseMessage);
                        
                        changeBenCaseMessage.ID = this.parentUid;

                        if (this.CompletedBy != null)
                            changeBenCaseMessage.CompletedById = this.CompletedBy.Id;
                        
                        // The case change goes first, so the first response in the reply belongs
                        // to it.
                        this.Messages = new List<IMessage>();
                        this.Messages.Add(changeBenCaseMessage);

                        // Each application added since loading becomes an AddCaseApplication,
                        // tagged with the selected patient and the parsed case key.
                        foreach(CaseApplication app in this.CrudManager.AddedModels)
                        {
                            AddCaseApplication appMessage = new AddCaseApplication();
                            AutoMapper.Mapper.Map(app, appMessage);

                            if (this.SelectedPatient != null)
                                appMessage.PatientId = this.SelectedPatient.ID;

                            appMessage.BenefitCoordinatorCase = int.Parse(id);

                            this.Messages.Add(appMessage);
                        }
                        
                        // Each updated application is sent by its IsChangeStatus stamp. A status
                        // change becomes a ChangeApplicationStatus carrying the overall status as
                        // StatusId, and anything else becomes a SubmitCaseApplication. Entries
                        // that are not CaseApplication are skipped.
                        foreach(var app in this.CrudManager.UpdatedModels)
                        {
                            var appl = app as CaseApplication;
                            if (appl == null)
                                continue;

                            if(appl.IsChangeStatus)
                            {
                                ChangeApplicationStatus change = new ChangeApplicationStatus();
                                AutoMapper.Mapper.Map(app as CaseApplication, change);
                                // ParentId is the application's own ID. PatientId comes from the
                                // base class, not from the selected patient.
                                change.ParentId = appl.ID;
                                change.PatientId = this.PatientId;
                                if (appl.OverallStatusOfApplication != null)
                                    change.StatusId = appl.OverallStatusOfApplication.Id;

                                this.Messages.Add(change);
                            }
                            else
                            {
                                SubmitCaseApplication submit = new SubmitCaseApplication();
                                AutoMapper.Mapper.Map(app as CaseApplication, submit);
                                submit.ParentId = appl.ID;
                                submit.PatientId = this.PatientId;

                                this.Messages.Add(submit);
                            }
                        }
                    }
                    else
                    {
                        //Add Case
                        var addBenCaseMessage = new AddBenefitCoordinatorCase();
                        // Add path. A single AddBenefitCoordinatorCase carries the new
                        // applications nested inside it, with the patient and the three person IDs
                        // copied explicitly.
                        AutoMapper.Mapper.Map(this, addBenCaseMessage);
                        if (this.SelectedPatient != null)
                            addBenCaseMessage.PatientId = this.SelectedPatient.ID;

                        if (this.AssignedBy != null)
                            addBenCaseMessage.AssignedById = this.AssignedBy.Id;

                        if (this.AssignedTo != null)
                            addBenCaseMessage.AssignedToId = this.AssignedTo.Id;

                        if (this.CompletedBy != null)
                            addBenCaseMessage.CompletedById = this.CompletedBy.Id;

                        // Only added applications are included. There is no case key yet, so none
                        // is set on them.
                        List<AddCaseApplication> apps = new List<AddCaseApplication>();
                        foreach(CaseApplication app in this.CrudManager.AddedModels)
                        {
                            AddCaseApplication appMessage = new AddCaseApplication();
                            AutoMapper.Mapper.Map(app, appMessage);
                            if (this.SelectedPatient != null)
                                appMessage.PatientId = this.SelectedPatient.ID;
                           
                            apps.Add(appMessage);
                        }

                        addBenCaseMessage.Applications = apps;

                        this.Messages = new List<IMessage>();
                        this.Messages.Add(addBenCaseMessage);
                    }

                    // All messages go in one call, and only the first response is inspected. On
                    // success the patient whose benefit cases changed is announced, using
                    // PatientId or else the selected patient's ID.
                    this.MessageService.Execute(this.Messages.ToArray())
                        .Subscribe((res) =>
                        {
                            if (res[0].ResponseType == ResponseType.Affirmative)
                            {
                                this.EventAggregator.Publish(
                                    new PatientBenefitCasesChangedEvent
                                    {
                                        PatientId = !string.IsNullOrWhiteSpace(this.PatientId)
                                            ? this.PatientId
                                            : this.SelectedPatient.ID,
                                    });

                                // KeepAlive is cleared before navigating away after a successful
                                // save.
                                base.KeepAlive = false;

                                // Returns to the previous view when CanGoBack was set during
                                // Initialize; otherwise resets the patient workspace for
                                // PatientId.
                                if (this.CanGoBack)
                                    this.GoBack();
                                else
                                    base.PatientWorkspaceService.ResetPatientWorkspace(base.PatientId);
                            }
                            else
                            {
                                // The response code is used as the resource key for the error text
                                // shown.
                                var responsecode = res[0].ResponseCode;
                                this.RaiseErrorNotification(this.ToString(),
                                PatientInsuranceErrorStrings.ResourceManager.GetString(responsecode),
                                null);
                            }

                            // Completion is signalled after either outcome.
                            this.DefaultCommandCompletedObserver.OnCompleted();
                        });
                }
            }
            else
            {
                // Nothing changed, so the view is released and the user returns to the previous
                // view.
                base.KeepAlive = false;

                this.GoBack();
            }
        }
        #region PendingTaskItem

        /// <summary>
        /// Describes how to reopen this view as a pending task. With no PatientId and no selected
        /// patient the subject is "New Benefit Case" and the query is null, so CaseId is not added
        /// even when set. With PatientId "P1" and CaseId "C1" the query carries both.
        /// </summary>
        protected override PendingTaskNavigationItem PendingTaskItem
        {
            get
            {
                string subject;
                UriQuery query = new UriQuery();

                // Setup query, subject and appsource based on values
                if (!String.IsNullOrEmpty(base.PatientId))
                {
                    subject = base.PatientId;
                    query.Add("PatientId", base.PatientId);
                }
                else if (this.SelectedPatient != null)
                {
                    subject = this.SelectedPatient.ID;
                    query.Add("PatientId", this.SelectedPatient.ID);
                }
                else
                {
                    subject = "New Benefit Case";
                    query = null; // Don't include a query
                }

                if (!String.IsNullOrEmpty(this.CaseId))
                {
                    if (query != null)
                        query.Add("CaseId", this.CaseId);
                }

                // DisplayName uses PatientId even when the subject came from the selected patient,
                // so an empty PatientId gives "Update Case []".
                return new PendingTaskNavigationItem
                {
                    Subject = subject,
                    Context = "BenefitsWorkspace",
                    DisplayName = "Update Case [" + base.PatientId + "]",
                    NavigationView = "BenefitCoordinatorCaseDetailView",
                    Query = query
                };
            }
        }
        #endregion PendingTaskItem

        /// <summary>
        /// Convert to string for reporting errors
        /// </summary>
        public override string ToString()
        {
            // Used as the source title when save errors are raised.
            return "Benefits Case Detail";
        }

        #region Properties

        /// <summary>
        /// Case fields filled by the Case mapping and copied into the case messages by AutoMapper.
        /// Each setter raises change notification and revalidates, so a bulk mapping runs Validate
        /// once per property it sets.
        /// </summary>
        public string MessageId
        {
            get { return this._MessageId; }
            set { _MessageId = value; RaisePropertyChanged(() => MessageId); this.Validate(); }
        }
        private string _MessageId;

        public string ID
        {
            get { return this._ID; }
            set { _ID = value; RaisePropertyChanged(() => ID); this.Validate(); }
        }
        private string _ID;

        /// <summary>
        /// Also chooses the Initialize branch and the save path, and is added to the pending-task
        /// query.
        /// </summary>
        public string CaseId
        {
            get { return this._CaseId; }
            set { _CaseId = value; RaisePropertyChanged(() => CaseId); this.Validate(); }
        }
        private string _CaseId;

        public DateTime DateAssigned
        {
            get { return this._DateAssigned; }
            set { _DateAssigned = value; RaisePropertyChanged(() => DateAssigned); this.Validate(); }
        }
        private DateTime _DateAssigned;

        public string AssignedToId
        {
            get { return this._AssignedToId; }
            set { _AssignedToId = value; RaisePropertyChanged(() => AssignedToId); this.Validate(); }
        }
        private string _AssignedToId;

        public string UserInitial
        {
            get { return this._UserInitial; }
            set { _UserInitial = value; RaisePropertyChanged(() => UserInitial); this.Validate(); }
        }
        private string _UserInitial;

        public string AssignedById
        {
            get { return this._AssignedById; }
            set { _AssignedById = value; RaisePropertyChanged(() => AssignedById); this.Validate(); }
        }
        private string _AssignedById;

        public string CaseNumber
        {
            get { return this._CaseNumber; }
            set { _CaseNumber = value; RaisePropertyChanged(() => CaseNumber); this.Validate(); }
        }
        private string _CaseNumber;

        public string CaseTypeId
        {
            get { return this._CaseTypeId; }
            set { _CaseTypeId = value; RaisePropertyChanged(() => CaseTypeId); this.Validate(); }
        }
        private string _CaseTypeId;

        public string StatusId
        {
            get { return this._StatusId; }
            set { _StatusId = value; RaisePropertyChanged(() => StatusId); this.Validate(); }
        }
        private string _StatusId;

        public string CaseWorker
        {
            get { return this._CaseWorker; }
            set { _CaseWorker = value; RaisePropertyChanged(() => CaseWorker); this.Validate(); }
        }
        private string _CaseWorker;

        public string CompletedById
        {
            get { return this._CompletedById; }
            set { _CompletedById = value; RaisePropertyChanged(() => CompletedById); this.Validate(); }
        }
        private string _CompletedById;

        /// <summary>
        /// Nullable, unlike DateAssigned, so a case can stay uncompleted.
        /// </summary>
        public DateTime? DateCompleted
        {
            get { return this._DateCompleted; }
            set { _DateCompleted = value; RaisePropertyChanged(() => DateCompleted); this.Validate(); }
        }
        private DateTime? _DateCompleted;

        public string CaseReason
        {
            get { return this._CaseReason; }
            set { _CaseReason = value; RaisePropertyChanged(() => CaseReason); this.Validate(); }
        }
        private string _CaseReason;

        public string Notes
        {
            get { return this._Notes; }
            set { _Notes = value; RaisePropertyChanged(() => Notes); this.Validate(); }
        }
        private string _Notes;

        #endregion

        /// <summary>
        /// Patients whose name, HRN or SSN match the text (Patients/Search).
        /// </summary>
        private void OnPatientSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", SearchResults.Text(args)), args, PatientSearchResults);
        }

        /// <summary>
        /// The people a case can be assigned to, by name, initials or code (PersonSearch/Search); the same search serves every person box below.
        /// </summary>
        private void OnAssignedToSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, AssignedToSearchResults);
        }

        /// <summary>
        /// Same person search as the assignee box, but each box writes to its own results
        /// collection.
        /// </summary>
        private void OnAssignedBySearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, AssignedBySearchResults);
        }

        private void OnCompletedBySearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, CompletedBySearchResults);
        }

        private void OnPersonReceivingSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, PersonReceivingSearchResults);
        }

        private void OnSubmittedBySearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, SubmittedBySearchResults);
        }
    }
}
