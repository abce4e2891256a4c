/*
 * Edits a patient's guarantor insurance and sends the edits to the server as messages. That covers
 * the payer behind the guarantor, the guarantor's personal and address fields, and its list of
 * eligibility periods. Initialize loads the reference lists and, depending on the navigation
 * values, an existing guarantor, a preselected payer or nothing, and then starts dirty tracking.
 * Eligibility rows are edited through the nested EligibilityViewModel form. The add, save, remove
 * and inactivate handlers keep the Eligibilities collection and CrudManager in step, and
 * ExecuteDefaultCommand turns CrudManager's added, updated and removed lists into eligibility
 * messages. Saving an existing guarantor sends separate eligibility messages followed by a change
 * message, a new guarantor is sent as one add message with its eligibilities embedded, and an OK
 * response closes the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using AutoMapper;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common;
using Brinotec.Client.Infrastructure;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Client.Infrastructure.Events;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using Brinotec.Client.Infrastructure.Extensions;
using Microsoft.Practices.Prism;
using Brinotec.Modules.PatientInsurance.Messages;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Validators;


namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GuarantorEditViewModel : InsuranceViewModelBase
    {
        /// <summary>
        /// Collects the eligibility rows handed over by the save and inactivate handlers.
        /// ExecuteDefaultCommand reads its AddedModels, UpdatedModels and RemovedModels to build
        /// eligibility messages, so a row that never reaches it is not sent to the server.
        /// </summary>
        protected ModelCrudManager<string> CrudManager;

        /// <summary>
        /// Set true by OnAddEligibility and set false by save, cancel, edit, remove and single-row
        /// inactivation. Cancel reads it to drop the blank eligibility that add put into
        /// SelectedEligibility.
        /// </summary>
        private bool isAddingNewEligibility;
        /// <summary>
        /// Backing store for the auto-complete results; OnGuarantorInsurerSearch passes this
        /// collection to SearchResults.Fill.
        /// </summary>
        private ObservableCollection<GuarantorInsurer> guarantorInsurerSearchResults;
        private List<ReferenceData> stateList;
        private List<ReferenceData> genderList;
        private List<ReferenceData> relationList;
        private ObservableCollection<GuarantorEligibility> eligibilities;
        /// <summary>
        /// Set when the user picks the search entry that has no ID, meaning the payer is typed in
        /// by hand rather than chosen from existing records.
        /// </summary>
        private bool isNewGuarantor;
        /// <summary>
        /// Controls whether the eligibility form is shown; add and edit open it, while save and
        /// cancel close it.
        /// </summary>
        private bool showAddEligiblity;
        private bool isGuarantorTransient;
        private bool isEligibilityTransient;
        /// <summary>
        /// Holds the form state for the eligibility being added or edited. Values move between it
        /// and a GuarantorEligibility through Mapper.Map in both directions: into the form on add
        /// and edit, and out of it on save.
        /// </summary>
        private GuarantorEligibilityViewModel eligibilityViewModel;
        /// <summary>
        /// The chosen payer. When it is loaded from a Guarantor, its ID carries a "-E", "-I" or
        /// "-P" suffix (see the Guarantor setter). An empty ID marks a payer that is typed in as
        /// new.
        /// </summary>
        private GuarantorInsurer guarantorInsurer;
        /// <summary>
        /// The row picked in the eligibility grid, or the blank row that add is building. The edit,
        /// remove and inactivate commands all act on it.
        /// </summary>
        private GuarantorEligibility selectedEligibility;

        /// <summary>
        /// Each scalar property below follows the same pattern: it stores the value, raises change
        /// notification and then re-runs Validate. Every change therefore revalidates, including
        /// values written by Mapper.Map while a guarantor is loaded.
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
        private string _GuarantorId;
        public string GuarantorId
        {
            get { return _GuarantorId; }
            set
            {
                _GuarantorId = value;
                RaisePropertyChanged(() => GuarantorId);
                Validate();
            }
        }
        private string _GuarantorPatientId;
        public string GuarantorPatientId
        {
            get { return _GuarantorPatientId; }
            set
            {
                _GuarantorPatientId = value;
                RaisePropertyChanged(() => GuarantorPatientId);
                Validate();
            }
        }
        private string _InsurerId;
        public string InsurerId
        {
            get { return _InsurerId; }
            set
            {
                _InsurerId = value;
                RaisePropertyChanged(() => InsurerId);
                Validate();
            }
        }
        private string _ReferenceNumber;
        public string ReferenceNumber
        {
            get { return _ReferenceNumber; }
            set
            {
                _ReferenceNumber = value;
                RaisePropertyChanged(() => ReferenceNumber);
                Validate();
            }
        }
        private string _PoNumber;
        public string PoNumber
        {
            get { return _PoNumber; }
            set
            {
                _PoNumber = value;
                RaisePropertyChanged(() => PoNumber);
                Validate();
            }
        }
        /// <summary>
        /// Starts as today from the constructor. It is overwritten from a loaded guarantor or from
        /// a selected patient payer, and a payer with no birth date yields DateTime.MinValue
        /// through GetValueOrDefault.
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
        private string _RelationId;
        public string RelationId
        {
            get { return _RelationId; }
            set
            {
                _RelationId = value;
                RaisePropertyChanged(() => RelationId);
                Validate();
            }
        }
        private string _EmployerId;
        public string EmployerId
        {
            get { return _EmployerId; }
            set
            {
                _EmployerId = value;
                RaisePropertyChanged(() => EmployerId);
                Validate();
            }
        }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
                Validate();
            }
        }
        private string _Street;
        public string Street
        {
            get { return _Street; }
            set
            {
                _Street = value;
                RaisePropertyChanged(() => Street);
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
        private string _Zip;
        public string Zip
        {
            get { return _Zip; }
            set
            {
                _Zip = value;
                RaisePropertyChanged(() => Zip);
                Validate();
            }
        }
        /// <summary>
        /// Rebuilt from scratch on each save in ExecuteDefaultCommand and sent as a single array.
        /// </summary>
        public List<IMessage> Messages { get; set; }

        /// <summary>
        /// Sets up defaults and commands only; no data is loaded until Initialize runs with the
        /// navigation context.
        /// </summary>
        public GuarantorEditViewModel()
        {
            // SetDefaultFocus and SetSecondaryFocus are switched as a pair throughout this class.
            // Default focus goes with the main form and secondary focus with the open eligibility
            // form, and both start false while loading.
            SetDefaultFocus = false;
            SetSecondaryFocus = false;

            isAddingNewEligibility = false;
            ShowAddEligiblity = false;
            IsNewGuarantor = false;
            CrudManager = new ModelCrudManager<string>();
            // Field rules come from this validator, and AddSiteValidationRules adds per-site
            // required rules to the same instance.
            Validator = new GuarantorEditViewModelValidator();

            // Eligibility dates may run from 1960 up to two years ahead; a new eligibility
            // defaults to today through that upper limit.
            MinEligibilityDate = DateTime.Parse("1/1/1960");
            // Computed once, when the object is constructed; a view created on a given day allows
            // end dates up to that same calendar day two years later.
            MaxEligibilityDate = DateTime.Today.AddYears(2);

            // The eligibility form gets the same default window, today through MaxEligibilityDate,
            // before any row is selected.
            EligibilityViewModel = new GuarantorEligibilityViewModel();
            EligibilityViewModel.StartDate = DateTime.Today;
            EligibilityViewModel.EndDate = MaxEligibilityDate;

            // Search fills GuarantorInsurerSearchResults from the typed text, and selection then
            // copies fields from the chosen payer into this view model.
            GuarantorInsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnGuarantorInsurerSearch);
            GuarantorInsurerSelectedCommand = new DelegateCommand<GuarantorInsurer>(OnGuarantorInsurerSelected);
            GuarantorInsurerSearchResults = new ObservableCollection<GuarantorInsurer>();

            AddEligibilityCommand = new DelegateCommand<string>(OnAddEligibility);
            // Edit, remove and inactivate each use a CanExecute predicate on SelectedEligibility.
            // Edit needs any row, remove needs a transient one and inactivate needs a
            // non-transient one, so remove and inactivate are never both available for the same
            // row.
            EditEligibilityCommand = new DelegateCommand(OnEditEligibility, CanEditEligibility);
            RemoveEligibilityCommand = new DelegateCommand(OnRemoveEligibility, CanRemoveEligibility);
            SaveEligibilityCommand = new DelegateCommand(OnSaveEligibilityCommand);
            CancelEligibilityCommand = new DelegateCommand(OnCancelEligibilityCommand);
            InactivateEligibilityCommand = new DelegateCommand(OnInactivateEligibility, CanInactivateEligibility);
            // Acts on the whole guarantor and has no CanExecute predicate.
            InactivateCommand = new DelegateCommand(OnInactivate);
            // Starts empty; the Guarantor setter replaces it with the loaded rows.
            Eligibilities = new ObservableCollection<GuarantorEligibility>();
            // These names are swapped against their values: the minimum is today and the maximum
            // is 150 years back. They are kept as they are because bindings may depend on them.
            MinDateValue = DateTime.Today;
            MaxDateValue = DateTime.Today.AddYears(-150);
            // Assigned through the setter, so it raises notification and runs Validate like a user
            // edit.
            DateOfBirth = DateTime.Today;
            // Clearing the selection through the setter leaves IsEligibilityTransient at its field
            // default of false, because the setter skips that flag when the value is null.
            SelectedEligibility = null;
        }
        #region eligibility commands
        public ICommand AddEligibilityCommand { get; set; }
        public ICommand EditEligibilityCommand { get; set; }
        public ICommand RemoveEligibilityCommand { get; set; }
        public ICommand SaveEligibilityCommand { get; set; }
        public ICommand CancelEligibilityCommand { get; set; }
        
        public ICommand InactivateCommand { get; set; }
        public ICommand InactivateEligibilityCommand { get; set; }
        #endregion
        #region guarantor insurer commands
        private void OnGuarantorInsurerSelected(GuarantorInsurer selectedInsurer)
        {
            // A cleared auto-complete selection leaves every field as it was.
            if (selectedInsurer == null)
            {
                return;
            }

            // Search results with no ID stand for entering a new payer; their display name carries
            // an "ADD " prefix, which is removed to leave the typed name.
            if (string.IsNullOrEmpty(selectedInsurer.ID))
            {
                // String.Replace removes each occurrence of the text, not only a leading one; for
                // example "ADD Acme" becomes "Acme".
                Name = selectedInsurer.Name.Replace("ADD ", "");
                // Marks the payer as entered by hand rather than picked from existing records.
                IsNewGuarantor = true;
                return;
            }

            // Only a patient payer supplies date of birth and gender. For employer and insurer
            // payers, those fields keep their current values.
            if (selectedInsurer.Type == "PATIENT")
            {
                DateOfBirth = selectedInsurer.DateOfBirth.GetValueOrDefault();
                if (selectedInsurer.Sex != null)
                {
                    // Gender is copied only when the payer has one; otherwise the current GenderId
                    // stays.
                    GenderId = selectedInsurer.Sex.Id;
                }
            }
        }
        #endregion
        #region eligibility commands
        /// <summary>
        /// Two eligibilities match only when both have a start date and the calendar days are
        /// equal; the time of day is ignored. If either start date is null they never match.
        /// </summary>
        private static bool EligibilityRemoveCriteria(Model<string> added, Model<string> model)
        {
            // Both casts throw InvalidCastException if either model is not a GuarantorEligibility.
            GuarantorEligibility me = (GuarantorEligibility) added;
            GuarantorEligibility mm = (GuarantorEligibility) model;
            if (me.StartDate.HasValue)
            {
                if (mm.StartDate.HasValue)
                {
                    // Because .Date is compared, a row starting on a day at 09:00 and another
                    // starting on the same day at 17:30 count as the same eligibility.
                    return (me.StartDate.Value.Date == mm.StartDate.Value.Date);    
                }
            }
            return false;
        }

        private void OnCancelEligibilityCommand()
        {
            // Only add leaves a blank row in SelectedEligibility, so only then is the selection
            // cleared; after an edit, the grid selection is kept.
            if (isAddingNewEligibility)
            {
                SelectedEligibility = null;
            }
            Validate();
            isAddingNewEligibility = false;
            ShowAddEligiblity = false;
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        private void OnSaveEligibilityCommand()
        {
            // Invalid form input leaves the form open and changes nothing.
            if (!EligibilityViewModel.IsViewModelValid())
            {
                return;
            }
            // A fresh GuarantorEligibility is always created here, so the Contains check below
            // only matches if the model's equality is not by reference.
            SelectedEligibility = new GuarantorEligibility();  
            Mapper.Map(EligibilityViewModel, SelectedEligibility);

            // A new transient eligibility that the CrudManager already holds as added is not added
            // again; every other case goes through AddOrUpdateModel.
            if (!SelectedEligibility.Transient || !CrudManager.AddedModels.Contains(SelectedEligibility))
            {
                // This hand-off to CrudManager is what makes the row part of the eligibility
                // messages built on save.
                CrudManager.AddOrUpdateModel(SelectedEligibility); ;   
            }

            // Contains uses the model's Equals, so a row counts as present when it compares equal
            // to the newly mapped object.
            if (! Eligibilities.Contains(SelectedEligibility))
            {
                // A row that is not found is appended to the end of the grid.
                Eligibilities.Add(SelectedEligibility);
                Validate();
            } else
            {
                // The item is removed and reinserted, and then the whole collection is replaced,
                // so that bound grids redraw the changed row. Reinserting alone would not refresh
                // the row's cells.
                var item = SelectedEligibility;
                int index = Eligibilities.IndexOf(SelectedEligibility);
                Eligibilities.RemoveAt(index);
                Eligibilities.Insert(index, item);
                ObservableCollection<GuarantorEligibility> temp = new ObservableCollection<GuarantorEligibility>(Eligibilities);
                Eligibilities = temp;
                Validate();
            }
            // Clearing the selection ends the edit cycle, so the next edit has to pick a row
            // again.
            SelectedEligibility = null;
            isAddingNewEligibility = false;
            ShowAddEligiblity = false;
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        private void OnAddEligibility(string obj)
        {
            // A blank eligibility is mapped into the form, which resets the form's fields to what
            // a newly constructed GuarantorEligibility holds.
            SelectedEligibility = new GuarantorEligibility();
            Mapper.Map(SelectedEligibility, EligibilityViewModel);
            // A new row's start date is editable. For an existing row, OnEditEligibility allows it
            // only while the row is still transient.
            EligibilityViewModel.CanEditStartDate = true;
            isAddingNewEligibility = true;
            ShowAddEligiblity = true;
            SetDefaultFocus = false;
            SetSecondaryFocus = true;
        }

        private bool CanEditEligibility()
        {
            return SelectedEligibility != null;
        }

        private void OnEditEligibility()
        {
            // Relies on SelectedEligibility being non-null, which is the same condition
            // CanEditEligibility reports.
            Mapper.Map(SelectedEligibility, EligibilityViewModel);
            // A row that is no longer transient keeps its start date fixed, while a row added in
            // this session can still change it.
            EligibilityViewModel.CanEditStartDate = SelectedEligibility.Transient;
            ShowAddEligiblity = true;
            isAddingNewEligibility = false;
            SetDefaultFocus = false;
            SetSecondaryFocus = true;
            Validate();
        }

        private bool CanRemoveEligibility()
        {
            // Rows already on the server are ended through inactivation instead of being removed.
            return SelectedEligibility != null && SelectedEligibility.Transient;
        }

        private void OnRemoveEligibility()
        {
            // The removal runs in the callback after the user answers the dialog, and a declined
            // dialog leaves the grid and CrudManager unchanged.
            ConfirmationRequest.Raise(
                new Confirmation { Title = "Confirm Remove", Content = "Are you sure you want to remove." },
                conf =>
                    {
                        if (!conf.Confirmed)
                        {
                            return;
                        }
                        
                        // Only transient eligibilities can be removed (see CanRemoveEligibility),
                        // so this drops a pending add from the CrudManager by matching start date
                        // rather than queuing a server delete.
                        CrudManager.RemoveModel(SelectedEligibility, EligibilityRemoveCriteria);
                        // The grid removal matches the selected row through the collection's
                        // Equals.
                        Eligibilities.Remove(SelectedEligibility);
                        Validate();
                        isAddingNewEligibility = false;
                        SetSecondaryFocus = false;
                        SetDefaultFocus = true;
                    });    
        }

        private bool CanInactivateEligibility()
        {
            // Counterpart of CanRemoveEligibility: only rows that are no longer transient can be
            // inactivated.
            return SelectedEligibility != null && ! SelectedEligibility.Transient;
        }

        private void OnInactivateEligibility()
        {
            ConfirmationRequest.Raise(
                new Confirmation { Title = "Confirm Inactivate", Content = "Are you sure you want to inactivate this eligibility?" },
                conf =>
                    {
                        if (!conf.Confirmed)
                        {
                            return;
                        }
                        
                        // Ending an eligibility sets its end date equal to its start date, giving
                        // a zero-length period rather than removing it. Only saved, non-transient
                        // rows reach here, per CanInactivateEligibility.
                        SelectedEligibility.EndDate = SelectedEligibility.StartDate;  
                        // A row already listed in UpdatedModels, for example after an earlier
                        // inactivation, is not handed to CrudManager again.
                        if (!CrudManager.UpdatedModels.Contains(SelectedEligibility))
                        {
                            CrudManager.AddOrUpdateModel(SelectedEligibility); ;    
                        }

                        // This uses the same remove, reinsert and replace sequence as the save
                        // handler so the grid shows the new end date.
                        var item = SelectedEligibility;
                        int index = Eligibilities.IndexOf(SelectedEligibility);
                        Eligibilities.RemoveAt(index);
                        Eligibilities.Insert(index, item);
                        ObservableCollection<GuarantorEligibility> temp = new ObservableCollection<GuarantorEligibility>(Eligibilities);
                        Eligibilities = temp;
                        Validate();
                        isAddingNewEligibility = false;
                        SetSecondaryFocus = false;
                        SetDefaultFocus = true;
                    });
        }

        private void OnInactivate()
        {
            // Inactivating the guarantor sends no message of its own here. It ends each
            // eligibility, and those changes reach the server as eligibility updates on the next
            // save.
            ConfirmationRequest.Raise(
                new Confirmation { Title = "Inactivate Guarantor Insurance", Content = "Are you sure you want to inactivate the guarantor insurance?" },
                conf =>
                    {
                        if (conf.Confirmed)
                        {
                            // A new collection is filled and assigned at the end, so bound grids
                            // rebind and show the new end dates, as with single-row inactivation.
                            ObservableCollection<GuarantorEligibility> temp = new ObservableCollection<GuarantorEligibility>();
                            foreach (var item in Eligibilities)
                            {
                                // Each eligibility is ended by collapsing it to its start date,
                                // and each one is queued as an update only once.
                                item.EndDate = item.StartDate;
                                if (!CrudManager.UpdatedModels.Contains(item))
                                {
                                    CrudManager.AddOrUpdateModel(item);    
                                }
                                temp.Add(item);
                                Validate();
                            }   
                            Eligibilities = temp;
                        }
                    });        
        }

        /// <summary>
        /// Replacing the collection raises change notification, which the save and inactivate
        /// handlers rely on to refresh the grid.
        /// </summary>
        public ObservableCollection<GuarantorEligibility> Eligibilities
        {
            get { return eligibilities; }
            set
            {
                eligibilities = value;
                RaisePropertyChanged(() => Eligibilities);
            }
        }

        public bool IsNewGuarantor
        {
            get { return isNewGuarantor; }
            set
            {
                isNewGuarantor = value;
                RaisePropertyChanged(() => IsNewGuarantor);
            }
        }

        public bool ShowAddEligiblity
        {
            get { return showAddEligiblity; }
            set
            {
                showAddEligiblity = value;
                RaisePropertyChanged(() => ShowAddEligiblity);
            }
        }

        /// <summary>
        /// True for a guarantor that is not yet saved. Initialize sets it on both add paths, and
        /// the Guarantor setter copies it from a loaded record.
        /// </summary>
        public bool IsGuarantorTransient
        {
            get { return isGuarantorTransient; }
            set
            {
                isGuarantorTransient = value;
                RaisePropertyChanged(() => IsGuarantorTransient);
            }
        }

        /// <summary>
        /// Mirrors the Transient flag of the most recent non-null selection.
        /// </summary>
        public bool IsEligibilityTransient
        {
            get { return isEligibilityTransient; }
            set
            {
                isEligibilityTransient = value;
                RaisePropertyChanged(() => IsEligibilityTransient);
            }
        }

        #endregion

        #region properties
        public ICommand GuarantorInsurerSearchCommand { get; set; }
        public ICommand GuarantorInsurerSelectedCommand { get; set; }

        public ObservableCollection<GuarantorInsurer> GuarantorInsurerSearchResults
        {
            get
            {
                return guarantorInsurerSearchResults;
            }
            set
            {
                guarantorInsurerSearchResults = value;
                RaisePropertyChanged(() => GuarantorInsurerSearchResults);
            }
        }

        /// <summary>
        /// Reference lists for the state, gender and relation pickers, filled when Initialize's
        /// combined stream produces values.
        /// </summary>
        public List<ReferenceData> StateList
        {
            get
            {
                return stateList;

            }
            set
            {
                stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }

        public List<ReferenceData> GenderList
        {
            get
            {
                return genderList;

            }
            set
            {
                genderList = value;
                RaisePropertyChanged(() => GenderList);
            }
        }

        public List<ReferenceData> RelationList
        {
            get
            {
                return relationList;

            }
            set
            {
                relationList = value;
                RaisePropertyChanged(() => RelationList);
            }
        }

        /// <summary>
        /// Write-only: assigning a loaded Guarantor fills this view model from it, and after that
        /// the view model's own properties hold the edited values.
        /// </summary>
        public Guarantor Guarantor
        {
            set
            {
                if (value == null)
                {
                    return;
                }
                // AutoMapper copies the guarantor's fields onto this view model, and each property
                // setter runs Validate along the way.
                Mapper.Map(value, this);
                IsGuarantorTransient = value.Transient;
                if (value.Employer != null)
                {
                    GuarantorInsurer temp = new GuarantorInsurer();
                    // The suffix records which kind of payer this is, and the save code strips
                    // everything from the first '-' to get the id back; "-E", "-I" and "-P" follow
                    // the same pattern.
                    temp.ID = value.Employer.ID.ToString() + "-E";
                    temp.Name = value.Employer.Name;
                    temp.City = value.Employer.City;
                    temp.State = value.Employer.State;
                    temp.Street = value.Employer.StreetAddress;
                    temp.Zip = value.Employer.Zip;
                    temp.Type = "EMPLOYER";
                    // Because this runs after Mapper.Map, the GuarantorInsurer setter replaces
                    // whatever StateId the mapping set with the payer's state, or with null if the
                    // payer has none.
                    GuarantorInsurer = temp;   
                }
                // Employer, insurer and guarantor patient are checked in this order and each one
                // overwrites GuarantorInsurer, so if more than one is set the last one wins.
                if (value.Insurer != null)
                {
                    GuarantorInsurer temp = new GuarantorInsurer();
                    temp.ID = value.Insurer.ID.ToString() + "-I";
                    temp.Name = value.Insurer.Name;
                    temp.City = value.Insurer.City;
                    temp.State = value.Insurer.State;
                    temp.Street = value.Insurer.Street;
                    temp.Zip = value.Insurer.Zip;
                    temp.Type = "INSURER";
                    GuarantorInsurer = temp;   
                }
                if (value.GuarantorPatient != null)
                {
                    GuarantorInsurer temp = new GuarantorInsurer();
                    temp.ID = value.GuarantorPatient.ID + "-P";
                    temp.Name = value.GuarantorPatient.Name;
                    temp.City = value.GuarantorPatient.City;
                    temp.State = value.GuarantorPatient.State;
                    temp.Street = value.GuarantorPatient.Street1;
                    temp.Zip = value.GuarantorPatient.ZipCode;
                    temp.Type = "PATIENT";
                    GuarantorInsurer = temp;
                }

                // A new collection is assigned rather than cleared, so a view bound to the old
                // instance is rebound through the property change.
                Eligibilities = new ObservableCollection<GuarantorEligibility>();
                // value.Eligibilities must be non-null, because a foreach over null throws
                // NullReferenceException.
                foreach (GuarantorEligibility eligibility in value.Eligibilities)
                {
                    // The loaded rows are not handed to CrudManager here, so they are only queued
                    // once they are saved from the form or inactivated.
                    Eligibilities.Add(eligibility);
                }
            }
        }

        public GuarantorEligibilityViewModel EligibilityViewModel
        {
            get { return eligibilityViewModel; }
            set
            {
                eligibilityViewModel = value;
                RaisePropertyChanged(() => EligibilityViewModel);
            }
        }

        public GuarantorInsurer GuarantorInsurer
        {
            get { return guarantorInsurer; }
            set
            {
                
                // The new payer is stored before StateId changes, so the Validate run by the
                // StateId setter already sees it.
                guarantorInsurer = value;
                // StateId is reset first so that a payer without a state does not keep the
                // previous payer's state.
                StateId = null;
                if (guarantorInsurer != null)
                {
                    // A payer with no ID is new, so its street is cleared for the user to enter.
                    if (string.IsNullOrEmpty(guarantorInsurer.ID))
                    {
                        guarantorInsurer.Street = string.Empty;
                    }
                    if (guarantorInsurer.State != null)
                    {
                        StateId = guarantorInsurer.State.Id;
                    }
                }
                RaisePropertyChanged(() => GuarantorInsurer);
                Validate();
            }
        }

        public GuarantorEligibility SelectedEligibility
        {
            get { return selectedEligibility; }
            set
            {
                selectedEligibility = value;
                if (value != null)
                {
                    // IsEligibilityTransient is left unchanged when the selection is cleared to
                    // null.
                    IsEligibilityTransient = value.Transient;    
                }
                RaisePropertyChanged(() => SelectedEligibility);
            }
        }

        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

        /// <summary>
        /// Bounds offered for eligibility dates, set once in the constructor.
        /// </summary>
        public DateTime MinEligibilityDate { get; set; }

        public DateTime MaxEligibilityDate { get; set; }

        #endregion
        #region initialize
        /// <summary>
        /// Reference lists and the record are loaded together with CombineLatest, so the subscriber
        /// runs only once every source has produced a value. The branch taken depends on whether an
        /// existing guarantor is being edited, a payer was preselected, or a blank one is being
        /// added.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            // IsBusy stays true until the combined stream's subscriber has applied every value.
            IsBusy = true;
            SetDefaultFocus = false;
            // The branch tests below read InsuranceId and AddInsurerId after base.Initialize has
            // run with the navigation context.
            base.Initialize(navigationContext);
            // Edit path: a non-empty InsuranceId names an existing guarantor to load.
            if (!String.IsNullOrEmpty(InsuranceId))
            {
                var getGuarantorFromServerQuery =
                    DataQueryService.GetDataItem<Guarantor>("Guarantor", InsuranceId);
                // CombineLatest hands the subscriber the latest values as a list in argument
                // order, which is why indexes 0 to 3 hold sex, relationship, state and the
                // guarantor. Whenever any source emits again, the handler runs again with the
                // latest values.
                var resultStream =
                    Observable.CombineLatest<object>(Ref.Sex, Ref.Relationship, Ref.State, getGuarantorFromServerQuery);
                resultStream.Subscribe(xlist =>
                    {
                        GenderList = xlist[0] as List<ReferenceData>;
                        RelationList = xlist[1] as List<ReferenceData>;
                        StateList = xlist[2] as List<ReferenceData>;
                        // A result that is not a Guarantor becomes null through "as", and the
                        // Guarantor setter ignores null, so the form stays empty.
                        Guarantor = xlist[3] as Guarantor;
                        // Tracking starts only after all loaded values are applied, so the initial
                        // load does not count as a user change.
                        EligibilityViewModel.BeginTracking();
                        BeginDirtyTracking();
                        IsBusy = false;
                        // Focus goes to the main form, because no eligibility form is open when
                        // editing.
                        SetDefaultFocus = true;
                    });
            }
            else if (!string.IsNullOrEmpty(AddInsurerId))
            {
                // Add path with a preselected payer: AddInsurerId names the payer record to fetch.
                var getGuarantorInsurerQuery =
                    DataQueryService.GetDataItem<GuarantorInsurer>("GuarantorInsurer", AddInsurerId, false);
                var resultStream =
                    Observable.CombineLatest<object>(Ref.Sex, Ref.Relationship, Ref.State, getGuarantorInsurerQuery);
                resultStream.Subscribe(xlist =>
                    {
                        GenderList = xlist[0] as List<ReferenceData>;
                        RelationList = xlist[1] as List<ReferenceData>;
                        StateList = xlist[2] as List<ReferenceData>;
                        GuarantorInsurer = xlist[3] as GuarantorInsurer;
                        // A null payer skips copying gender and birth date, but the eligibility
                        // form still opens below.
                        if (GuarantorInsurer != null)
                        {
                            if (GuarantorInsurer.Sex != null)
                            {
                                GenderId = GuarantorInsurer.Sex.Id;    
                            }
                            DateOfBirth = GuarantorInsurer.DateOfBirth.GetValueOrDefault();
                        }
                        // New guarantors open straight into the add-eligibility form.
                        OnAddEligibility("");
                        IsGuarantorTransient = true;
                        EligibilityViewModel.BeginTracking();
                        BeginDirtyTracking();
                        IsBusy = false;
                        // Focus goes to the eligibility form that OnAddEligibility opened.
                        SetDefaultFocus = false;
                        SetSecondaryFocus = true;
                    });
           }
            else
            {
                // Add path with nothing preselected: only the three reference lists are loaded.
                var resultStream =
                    Observable.CombineLatest(Ref.Sex, Ref.Relationship, Ref.State);
                resultStream.Subscribe(xlist =>
                {
                    GenderList = xlist[0] as List<ReferenceData>;
                    RelationList = xlist[1] as List<ReferenceData>;
                    StateList = xlist[2] as List<ReferenceData>;
                    // A blank payer is assigned through the setter, which also resets StateId and
                    // runs Validate.
                    GuarantorInsurer = new GuarantorInsurer();
                    OnAddEligibility("");
                    IsGuarantorTransient = true;
                    EligibilityViewModel.BeginTracking();
                    BeginDirtyTracking();
                    IsBusy = false;
                    SetDefaultFocus = false;
                    SetSecondaryFocus = true;
                });
            }
        }

        public override string ToString()
        {
            // Also used as the title of the error notification raised when a save fails.
            return "Guarantor";
        }

        /// <summary>
        /// A form with no changes just closes; otherwise it validates and then sends messages.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // An unchanged form closes without sending anything.
            if (!IsDirty)
            {
                KeepAlive = false;
                GoBack();
            }
            else
            {
                // validate before sending.
                if (!Validate())
                {
                    return;
                }

                Messages = new List<IMessage>();
                // A non-empty InsuranceId means an existing guarantor, so its change and its
                // eligibility edits are sent as separate messages.
                if (!string.IsNullOrEmpty(InsuranceId))
                {
                    ChangePatientGuarantor updateMessage = new ChangePatientGuarantor();
                    // The mapping copies matching fields. The three payer ids are then cleared, so
                    // at most one of them is set from GuarantorInsurer below.
                    Mapper.Map(this, updateMessage);
                    updateMessage.EmployerId = null;
                    updateMessage.PatientId = PatientId;
                    updateMessage.GuarantorPatientId = null;
                    updateMessage.InsurerId = null;
                    if (GuarantorInsurer != null)
                    {
                        if (!string.IsNullOrEmpty(GuarantorInsurer.ID))
                        {
                            string id;
                            // The ID has the form "<id>-<suffix>", so the text before the first
                            // '-' is the server id; for example "42-E" gives "42". An ID with no
                            // '-' makes IndexOf return -1 and Remove throw.
                            id = GuarantorInsurer.ID.Remove(GuarantorInsurer.ID.IndexOf('-'));
                            // Type decides which of the three ids receives the parsed value; a
                            // type outside these three leaves all of them null.
                            if (GuarantorInsurer.Type == "EMPLOYER")
                            {
                                updateMessage.EmployerId = id;
                            }
                            if (GuarantorInsurer.Type == "PATIENT")
                            {
                                updateMessage.GuarantorPatientId = id;
                            }
                            if (GuarantorInsurer.Type == "INSURER")
                            {
                                updateMessage.InsurerId = id;
                            }
                        }
                        else
                        {
                            // A payer typed in by hand is sent by name and address instead of an
                            // id. The name comes from this view model and the address from
                            // GuarantorInsurer.
                            updateMessage.Name = Name;
                            updateMessage.Street = GuarantorInsurer.Street;
                            updateMessage.City = GuarantorInsurer.City;
                            updateMessage.Zip = GuarantorInsurer.Zip;
                        }
                    }
                    updateMessage.GuarantorId = InsuranceId;
                    
                    // Eligibility updates, adds and removes are queued ahead of the guarantor
                    // change message, so the change message is always last.
                    foreach (Model<string> model in CrudManager.UpdatedModels)
                    {
                        // Each updated row becomes a change message keyed by the row's own ID,
                        // with InsuranceId as its parent.
                        ChangeGuarantorEligibility update = new ChangeGuarantorEligibility();
                        Mapper.Map(model as GuarantorEligibility, update);
                        update.EligibilityId = model.ID;
                        update.ParentId = InsuranceId;
                        Messages.Add(update);
                    }

                    foreach (Model<string> model in CrudManager.AddedModels)
                    {
                        // Add messages carry no EligibilityId, only the mapped fields and
                        // ParentId.
                        AddGuarantorEligibility add = new AddGuarantorEligibility();
                        Mapper.Map(model as GuarantorEligibility, add);
                        add.ParentId = InsuranceId;
                        Messages.Add(add);
                    }
                    foreach (Model<string> model in CrudManager.RemovedModels)
                    {
                        // Remove messages need only the row's ID and the parent id.
                        RemoveGuarantorEligibility remove = new RemoveGuarantorEligibility();
                        remove.EligibilityId = model.ID;
                        remove.ParentId = InsuranceId;
                        Messages.Add(remove);
                    }

                    Messages.Add(updateMessage);
                }
                else
                {
                    // An empty InsuranceId means a new guarantor, which is sent as one add
                    // message.
                    AddPatientGuarantor addMessage = new AddPatientGuarantor();
                    Mapper.Map(this, addMessage);
                    addMessage.EmployerId = null;
                    addMessage.PatientId = PatientId;
                    addMessage.GuarantorPatientId = null;
                    addMessage.InsurerId = null;

                    if (GuarantorInsurer != null)
                    {
                        if (!string.IsNullOrEmpty(GuarantorInsurer.ID))
                        {
                            string id;
                            // Uses the same "<id>-<suffix>" parsing as the change path; for
                            // example, "7-I" yields "7" for InsurerId.
                            id = GuarantorInsurer.ID.Remove(GuarantorInsurer.ID.IndexOf('-'));
                            if (GuarantorInsurer.Type == "EMPLOYER")
                            {
                                addMessage.EmployerId = id;
                            }
                            if (GuarantorInsurer.Type == "PATIENT")
                            {
                                addMessage.GuarantorPatientId = id;
                            }
                            if (GuarantorInsurer.Type == "INSURER")
                            {
                                addMessage.InsurerId = id;
                            }
                        }
                        else
                        {
                            addMessage.Name = Name;
                            addMessage.Street = GuarantorInsurer.Street;
                            addMessage.City = GuarantorInsurer.City;
                            addMessage.Zip = GuarantorInsurer.Zip;
                        }
                    }
                    // On a new guarantor only added eligibilities are sent, embedded in the add
                    // message; for that reason only the dates are copied and no ParentId is set.
                    List<AddGuarantorEligibility> addEligibilityList = new List<AddGuarantorEligibility>();
                    // Only AddedModels is read on this path; UpdatedModels and RemovedModels are
                    // not sent for a new guarantor.
                    foreach (Model<string> model in CrudManager.AddedModels)
                    {
                        AddGuarantorEligibility addEligibility = new AddGuarantorEligibility();
                        addEligibility.StartDate = ((GuarantorEligibility)model).StartDate;
                        addEligibility.EndDate = ((GuarantorEligibility)model).EndDate;
                        addEligibilityList.Add(addEligibility); 
                    }
                    addMessage.Eligibilities = addEligibilityList;
                    
                    Messages.Add(addMessage);
                }

                if (Messages.Count > 0)
                {
                   // All messages go out in one call, and the subscriber receives a single
                   // response list.
                   MessageService.Execute(Messages.ToArray())
                                  .Subscribe(res =>
                                  {
                                      // Only the first response decides success or failure. On
                                      // failure its code is used as a resource key for the error
                                      // text.
                                      if (res[0].ResponseType == ResponseType.OK)
                                      {
                                          // success, exit
                                          EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId, AlternateResourceData.Guarantor));
                                          KeepAlive = false;
                                          GoBack();
                                      }
                                      else
                                      {
                                          // ResourceManager.GetString returns null for a key it
                                          // does not hold, in which case the notification has no
                                          // message text.
                                          var key = res[0].ResponseCode;

                                          this.RaiseErrorNotification(ToString(),
                                                                          PatientInsurance.Resources.PatientInsuranceErrorStrings.ResourceManager.GetString(key),
                                                                          null);
                                      }
                                      // Completion is signalled whether the save succeeded or
                                      // failed.
                                      DefaultCommandCompletedObserver.OnCompleted();
                                  });
                }
            }
        }

        /// <summary>
        /// The cast relies on Validator being the GuarantorEditViewModelValidator created in the
        /// constructor. String.Equals here is case-sensitive, so a site named "Guarantor" would not
        /// match.
        /// </summary>
        protected override void AddSiteValidationRules()
        {
            // Only mandatory-field settings for the "GUARANTOR" site add required rules to this
            // validator.
            IEnumerable<MandatoryFieldsSite> sites = MandatoryFields.Where(file => file.SiteRequiredFileName.Equals("GUARANTOR"));
            ((GuarantorEditViewModelValidator)this.Validator).AddRequiredRules(sites);
        }
        #endregion

        /// <summary>
        /// Patients, employers and insurers whose name starts with the text (GuarantorInsurer/Search).
        /// </summary>
        private void OnGuarantorInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            // The typed text taken from args is sent as a GuarantorInsurer "Search" query, and the
            // results fill GuarantorInsurerSearchResults for OnGuarantorInsurerSelected to pick
            // from.
            SearchResults.Fill(DataQueryService.GetDataItems<GuarantorInsurer>("GuarantorInsurer", "Search", SearchResults.Text(args)), args, GuarantorInsurerSearchResults);
        }
    }
}
