/*
 * Backs the screen that edits a patient's railroad insurance record together with its eligibility
 * periods and MSP short surveys. Initialize takes one of two paths: with an InsuranceId it loads
 * the existing record, and without one it prepares a new record. Both paths wait for the reference
 * lists and for the record or insurer, map them in, and then start dirty tracking. Eligibilities
 * and surveys are edited in popups backed by RailroadEligibilityViewModel and
 * MspShortSurveyViewModel; saving a popup copies its values onto the selected model, registers
 * that model with CrudManager and refreshes the bound collection. ExecuteDefaultCommand turns
 * CrudManager's added, updated and removed models into add, change and remove messages and sends
 * them through MessageService in one batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.Validators;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using AutoMapper;
using Brinotec.Client.Infrastructure.Events;
using System.Windows.Input;
using System.Reactive.Linq;
using Brinotec.Common.Messages;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RailRoadEditViewModel : InsuranceViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Backing fields for the railroad record's own values. Each property over them raises
        /// PropertyChanged and then calls Validate on every set, even when the value is unchanged,
        /// so setting several of them in a row runs validation once per property.
        /// </summary>
        private string _MessageId;
        private string _RailroadId;
        private string _RailroadNumber;
        private DateTime? _DateOfLastUpdate;
        private string _PrimaryCareProvider;
        private bool? _RailroadCardCopyOnFile;
        private DateTime? _DateRailroadCcWasObtained;
        private string _RailroadName;
        private DateTime? _RailroadDateOfBirth;
        private long? _InsurerId;
        private string _PrefixId;
        private string _BeneficiaryId;
        private string _MbiNumber;

        /// <summary>
        /// Tracks the eligibilities and surveys added, updated or removed in this session. Both
        /// model types share this one manager, and ExecuteDefaultCommand filters its lists by type
        /// when it builds the outgoing messages. An edit that does not pass through
        /// AddOrUpdateModel or RemoveModel here is not sent on save.
        /// </summary>
        public ModelCrudManager<string> CrudManager;

        /// <summary>
        /// True only while the eligibility popup was opened by OnAddEligibility.
        /// OnCancelEligibilityCommand reads it to decide whether to drop the new selection, and
        /// save, cancel, remove and inactivate all set it back to false.
        /// </summary>
        private bool isAddingNewEligibility;
        private ObservableCollection<MspSurvey> mspSurveys;
        private List<ReferenceData> beneficiaryList;
        private List<ReferenceData> prefixList;
        private List<ReferenceData> genderList;
        private ObservableCollection<RailroadEligibility> eligibilities;
        private List<ReferenceData> mspSecondaryReasonList;
        /// <summary>
        /// One instance is created in the constructor and reused for every add and edit. Its values
        /// are overwritten by Mapper.Map each time the popup opens, and they reach
        /// SelectedEligibility only in OnSaveEligibilityCommand.
        /// </summary>
        private RailroadEligibilityViewModel eligibilityViewModel;

        private Insurer insurer;
        private bool showAddEligiblity;
        /// <summary>
        /// Mirrors the Transient flag of the last non-null SelectedEligibility, so that state bound
        /// to it can follow whether the row is saved or not.
        /// </summary>
        private bool isSelectedEligibilityTransient;
        /// <summary>
        /// Set from the loaded record's Transient flag, and set to true when a new record is
        /// prepared.
        /// </summary>
        private bool isRailroadTransient;
        private bool isAddingNewMspSurvey;
        private RailroadEligibility selectedEligibility;
        private MspShortSurveyViewModel mspShortSurveyViewModel;
        private MspSurvey selectedMspSurvey;
        private bool isTakingMspShortSurvey;
        /// <summary>
        /// Derived from showAddEligiblity and isTakingMspShortSurvey by their setters, so it is
        /// true while either popup is open.
        /// </summary>
        private bool isDisplayingPopup;

        private ObservableCollection<Insurer> insurerSearchResults;
        private ObservableCollection<EmployerGroupInsurance> groupInsuranceSearchResults;

        // MSP short stuff
        private ObservableCollection<Person> personSearchResults;
        /// <summary>
        /// Reset to null by OnPersonSelectedItemCommand when the chosen person has no Id.
        /// </summary>
        private Person completedBy;

        #endregion
        #region Public Properties

        /// <summary>
        /// Like the other record properties, MessageId notifies and then revalidates the whole view
        /// model on each set.
        /// </summary>
        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                this.RaisePropertyChanged(() => MessageId);
                this.Validate();
            }
        }

        public string RailroadId
        {
            get { return _RailroadId; }
            set
            {
                _RailroadId = value;
                this.RaisePropertyChanged(() => RailroadId);
                this.Validate();
            }
        }

        public string RailroadNumber
        {
            get { return _RailroadNumber; }
            set
            {
                _RailroadNumber = value;
                this.RaisePropertyChanged(() => RailroadNumber);
                this.Validate();
            }
        }

        public DateTime? DateOfLastUpdate
        {
            get { return _DateOfLastUpdate; }
            set
            {
                _DateOfLastUpdate = value;
                this.RaisePropertyChanged(() => DateOfLastUpdate);
                this.Validate();
            }
        }

        public string PrimaryCareProvider
        {
            get { return _PrimaryCareProvider; }
            set
            {
                _PrimaryCareProvider = value;
                this.RaisePropertyChanged(() => PrimaryCareProvider);
                this.Validate();
            }
        }

        public bool? RailroadCardCopyOnFile
        {
            get { return _RailroadCardCopyOnFile; }
            set
            {
                _RailroadCardCopyOnFile = value;
                this.RaisePropertyChanged(() => RailroadCardCopyOnFile);
                this.Validate();
            }
        }

        public DateTime? DateRailroadCcWasObtained
        {
            get { return _DateRailroadCcWasObtained; }
            set
            {
                _DateRailroadCcWasObtained = value;
                this.RaisePropertyChanged(() => DateRailroadCcWasObtained);
                this.Validate();
            }
        }

        public string RailroadName
        {
            get { return _RailroadName; }
            set
            {
                _RailroadName = value;
                this.RaisePropertyChanged(() => RailroadName);
                this.Validate();
            }
        }

        public DateTime? RailroadDateOfBirth
        {
            get { return _RailroadDateOfBirth; }
            set
            {
                _RailroadDateOfBirth = value;
                this.RaisePropertyChanged(() => RailroadDateOfBirth);
                this.Validate();
            }
        }

        public long? InsurerId
        {
            get { return _InsurerId; }
            set
            {
                _InsurerId = value;
                this.RaisePropertyChanged(() => InsurerId);
                this.Validate();
            }
        }

        public string PrefixId
        {
            get { return _PrefixId; }
            set
            {
                _PrefixId = value;
                this.RaisePropertyChanged(() => PrefixId);
                this.Validate();
            }
        }

        public string BeneficiaryId
        {
            get { return _BeneficiaryId; }
            set
            {
                _BeneficiaryId = value;
                this.RaisePropertyChanged(() => BeneficiaryId);
                this.Validate();
            }
        }

        public ObservableCollection<MspSurvey> MspSurveys
        {
            get { return mspSurveys; }
            set
            {
                mspSurveys = value;
                this.RaisePropertyChanged(() => MspSurveys);
            }
        }

        public List<ReferenceData> BeneficiaryList
        {
            get { return beneficiaryList; }
            set
            {
                beneficiaryList = value;
                this.RaisePropertyChanged(() => BeneficiaryList);
            }
        }

        /// <summary>
        /// A new list is built on every read, so it holds only the fixed coverage types A, B and D.
        /// </summary>
        public List<ReferenceData> CoverageTypeList
        {
            get
            {
                // Each entry uses the same letter for its Id, Code and Name, so a binding on any
                // of the three gives the same value.
                var result = new List<ReferenceData>
                {
                    new ReferenceData { Id = "A", Code = "A", Name = "A" },
                    new ReferenceData { Id = "B", Code = "B", Name = "B" },
                    new ReferenceData { Id = "D", Code = "D", Name = "D" }
                };
                return result;
            }
        }

        public List<ReferenceData> PrefixList
        {
            get { return prefixList; }
            set
            {
                prefixList = value;
                this.RaisePropertyChanged(() => PrefixList);
            }
        }

        public List<ReferenceData> GenderList
        {
            get { return genderList; }
            set
            {
                genderList = value;
                this.RaisePropertyChanged(() => GenderList);
            }
        }

        /// <summary>
        /// This property is write-only. Mapping a loaded record copies its fields onto this view
        /// model, and a null record is ignored.
        /// </summary>
        public RailroadEligible RailroadEligible
        {
            set
            {
                if (value != null)
                {
                    // Mapper.Map copies the record's members onto this instance through its
                    // setters, so each mapped property raises PropertyChanged and Validate.
                    // Insurer and IsRailroadTransient are then assigned explicitly from the
                    // record.
                    Mapper.Map(value, this);
                    Insurer = value.Insurer;
                    IsRailroadTransient = value.Transient;
                }
            }
        }

        /// <summary>
        /// Assigned only in ExecuteDefaultCommand when the record already exists, and it stays on
        /// the instance after the messages are sent.
        /// </summary>
        public ChangeRailroadEligible ChangeMessage { get; set; }

        public ObservableCollection<RailroadEligibility> Eligibilities
        {
            get { return eligibilities; }
            set
            {
                eligibilities = value;
                this.RaisePropertyChanged(() => Eligibilities);
                // Validation runs when the list is replaced. Adding or removing items in place
                // does not pass through this setter, and the methods that change the list that way
                // call Validate afterwards.
                this.Validate();
            }
        }

        public List<ReferenceData> MspSecondaryReasonList
        {
            get { return mspSecondaryReasonList; }
            set
            {
                mspSecondaryReasonList = value;
                this.RaisePropertyChanged(() => MspSecondaryReasonList);
            }
        }

        

        /// <summary>
        /// All commands are created in the constructor. Those taking a RailroadEligibility or
        /// MspSurvey receive the row as their parameter, and those built with a Can method are
        /// enabled only for rows that pass it.
        /// </summary>
        public ICommand AddEligibilityCommand { get; set; }
        public ICommand EditEligibilityCommand { get; set; }
        public ICommand RemoveEligibilityCommand { get; set; }
        public ICommand InactivateEligibilityCommand { get; set; }
        public ICommand SaveEligibilityCommand { get; set; }
        public ICommand CancelEligibilityCommand { get; set; }
        public ICommand InactivateCommand { get; set; }

        public ICommand AddMspSurveyCommand { get; set; }
        public ICommand EditMspSurveyCommand { get; set; }
        public ICommand SaveMspSurveyCommand { get; set; }
        public ICommand CancelMspSurveyCommand { get; set; }
        public ICommand RemoveMspSurveyCommand { get; set; }
        public ICommand PersonSelectedItemCommand { get; set; }

        /// <summary>
        /// Date bounds are set once in the constructor, so TodayDate and MaxEligibilityDate keep
        /// the day on which the view model was created even if the screen stays open longer.
        /// </summary>
        public DateTime MinDate { get; set; }
        public DateTime TodayDate { get; set; }
        public DateTime MinEligibilityDate { get; set; }
        public DateTime MaxEligibilityDate { get; set; }

        public RailroadEligibilityViewModel EligibilityViewModel
        {
            get { return eligibilityViewModel; }
            set
            {
                eligibilityViewModel = value;
                this.RaisePropertyChanged(() => EligibilityViewModel);
            }
        }

        public Insurer Insurer
        {
            get { return insurer; }
            set
            {
                insurer = value;
                this.RaisePropertyChanged(() => Insurer);
            }
        }

        public bool ShowAddEligiblity
        {
            get { return showAddEligiblity; }
            set
            {
                showAddEligiblity = value;
                this.RaisePropertyChanged(() => ShowAddEligiblity);
                // The popup flag is true while either the eligibility popup or the survey popup is
                // open.
                IsDisplayingPopup = showAddEligiblity || isTakingMspShortSurvey;
            }
        }

        public bool IsSelectedEligibilityTransient
        {
            get { return isSelectedEligibilityTransient; }
            set
            {
                isSelectedEligibilityTransient = value;
                this.RaisePropertyChanged(() => IsSelectedEligibilityTransient);
            }
        }

        public bool IsRailroadTransient
        {
            get { return isRailroadTransient; }
            set
            {
                isRailroadTransient = value;
                this.RaisePropertyChanged(() => IsRailroadTransient);
            }
        }

        public bool IsAddingNewMspSurvey
        {
            get { return isAddingNewMspSurvey; }
            set
            {
                isAddingNewMspSurvey = value;
                this.RaisePropertyChanged(() => IsAddingNewMspSurvey);
            }
        }

        public RailroadEligibility SelectedEligibility
        {
            get { return selectedEligibility; }
            set
            {
                selectedEligibility = value;
                // A null selection leaves IsSelectedEligibilityTransient at its previous value.
                if (value != null)
                {
                    // Keeps IsSelectedEligibilityTransient in step with the row, which also sets
                    // its PropertyChanged before the one for SelectedEligibility.
                    IsSelectedEligibilityTransient = value.Transient;
                }
                this.RaisePropertyChanged(() => SelectedEligibility);
            }
        }

        public MspShortSurveyViewModel MspShortSurveyViewModel
        {
            get { return mspShortSurveyViewModel; }
            set
            {
                mspShortSurveyViewModel = value;
                this.RaisePropertyChanged(() => MspShortSurveyViewModel);
            }
        }

        public MspSurvey SelectedMspSurvey
        {
            get { return selectedMspSurvey; }
            set
            {
                selectedMspSurvey = value;
                this.RaisePropertyChanged(() => SelectedMspSurvey);
            }
        }

        public bool IsTakingMspShortSurvey
        {
            get { return isTakingMspShortSurvey; }
            set
            {
                isTakingMspShortSurvey = value;
                this.RaisePropertyChanged(() => IsTakingMspShortSurvey);
                // Kept in step with ShowAddEligiblity through the same expression.
                IsDisplayingPopup = showAddEligiblity || isTakingMspShortSurvey;
            }
        }

        public bool IsDisplayingPopup
        {
            get { return isDisplayingPopup; }
            set
            {
                // Normally written only by the ShowAddEligiblity and IsTakingMspShortSurvey
                // setters. A value assigned here directly is replaced the next time either of
                // those changes.
                isDisplayingPopup = value;
                this.RaisePropertyChanged(() => IsDisplayingPopup);
            }
        }

        /// <summary>
        /// Rebuilt on each save that passes validation. The record message comes first, then the
        /// eligibility messages, then the survey messages, and MessageService receives them in that
        /// order.
        /// </summary>
        public List<IMessage> Messages { get; set; }

        public string MbiNumber
        {
            get { return _MbiNumber; }
            set
            {
                // Set during load from the open patient tile when it has a non-empty MBI. That
                // assignment comes after the record is mapped, so it replaces any mapped value.
                _MbiNumber = value;
                this.RaisePropertyChanged(() => MbiNumber);
                this.Validate();
            }
        }

        public ObservableCollection<Insurer> InsurerSearchResults
        {
            get { return insurerSearchResults; }
            set
            {
                insurerSearchResults = value;
                this.RaisePropertyChanged(() => InsurerSearchResults);
            }
        }

        public ObservableCollection<EmployerGroupInsurance> GroupInsuranceSearchResults
        {
            get { return groupInsuranceSearchResults; }
            set
            {
                groupInsuranceSearchResults = value;
                this.RaisePropertyChanged(() => GroupInsuranceSearchResults);
            }
        }

        public ObservableCollection<Person> PersonSearchResults
        {
            get { return personSearchResults; }
            set
            {
                personSearchResults = value;
                this.RaisePropertyChanged(() => PersonSearchResults);
            }
        }

        public Person CompletedBy
        {
            get { return completedBy; }
            set
            {
                completedBy = value;
                this.RaisePropertyChanged(() => CompletedBy);
            }
        }

        public ICommand GroupInsuranceSearchCommand { get; set; }
        public ICommand InsurerSearchCommand { get; set; }
        public ICommand PersonSearchCommand { get; set; }

        #endregion

        #region Locals Methods


        /// <summary>
        /// Group plans whose name or number contain the text (EmployerGroupInsurance/Search, the
        /// server's group plan search).
        /// </summary>
        private void OnGroupInsuranceSearch(AutoCompleteSearchCommandArgs args)
        {
            // SearchResults.Text reads the typed text from args, and the query observable goes to
            // SearchResults.Fill with args and the collection the autocomplete binds to.
            SearchResults.Fill(base.DataQueryService.GetDataItems<EmployerGroupInsurance>("EmployerGroupInsurance", "Search", SearchResults.Text(args)), args, GroupInsuranceSearchResults);
        }

        /// <summary>
        /// Insurers whose name, long name, tax id or control number match the text (Insurer/Search).
        /// </summary>
        private void OnInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            // Same pattern as the group plan search, but the Insurer Search query fills
            // InsurerSearchResults.
            SearchResults.Fill(base.DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }

        private void OnAddEligibility(string obj)
        {
            // A new eligibility is prefilled with the railroad name and birth date. Its start date
            // stays editable only while adding, and OnEditEligibility locks it.
            SelectedEligibility = new RailroadEligibility
            {
                DateOfBirth = RailroadDateOfBirth,
                MedicareName = RailroadName
            };
            // The popup shows the values of the fresh eligibility, so values left from an earlier
            // edit are replaced by the prefilled name and birth date wherever the mapping writes
            // them.
            Mapper.Map(SelectedEligibility, EligibilityViewModel);
            EligibilityViewModel.CanEditStartDate = true;

            // The setter also recomputes IsDisplayingPopup, which opens the popup.
            ShowAddEligiblity = true;
            isAddingNewEligibility = true;
            // Validation runs again because opening the popup changes the state that the validator
            // may check.
            this.Validate();
            // Focus moves from the main form to the popup. Save, cancel, remove and inactivate
            // later flip these two flags back.
            SetDefaultFocus = false;
            SetSecondaryFocus = true;
        }

        private static bool CanEditEligibility(RailroadEligibility eligibility)
        {
            // Any non-null row can be edited, whether it is saved or transient.
            return eligibility != null;
        }

        private void OnEditEligibility(RailroadEligibility eligibility)
        {
            // The row's values are copied into the popup while the row itself stays untouched.
            // Save writes back to SelectedEligibility, not to this parameter, so the selection
            // must be the same row for the edit to land on it.
            Mapper.Map(eligibility, EligibilityViewModel);
            // The start date of an existing eligibility is read-only in the popup, so the row
            // keeps the start date it was opened with.
            EligibilityViewModel.CanEditStartDate = false;

            ShowAddEligiblity = true;
            isAddingNewEligibility = false;
            this.Validate();
            SetDefaultFocus = false;
            SetSecondaryFocus = true;
        }

        private void OnSaveEligibilityCommand()
        {
            // If the popup fails validation, nothing is copied and the popup stays open for
            // correction.
            if (EligibilityViewModel.IsViewModelValid())
            {
                // Only here do popup values reach the model. For an add, SelectedEligibility is
                // the object created in OnAddEligibility, so the same instance is registered and
                // listed.
                Mapper.Map(EligibilityViewModel, SelectedEligibility);

                // A model is registered with the CRUD manager unless it is new and already in
                // AddedModels. This keeps a transient eligibility that is edited again from being
                // registered twice.
                if (!string.IsNullOrEmpty(SelectedEligibility.ID) ||
                    !CrudManager.AddedModels.Contains(SelectedEligibility))
                {
                    //not new and added
                    CrudManager.AddOrUpdateModel(SelectedEligibility);
                }

                // A model that is not yet in the list is appended. One that is already there is
                // removed and reinserted at the same index, and then the list is replaced, so the
                // grid shows the edited values.
                if (!Eligibilities.Contains(SelectedEligibility))
                {
                    // A new row is appended at the end of the grid, unlike a new survey, which is
                    // inserted at the top.
                    Eligibilities.Add(SelectedEligibility);
                    this.Validate();
                }
                else
                {
                    //this is a hack to notify an edit
                    //not sure why these four lines of code need to be added for the refresh to work
                    var removed = SelectedEligibility;
                    // The item is removed and reinserted at its own index, which raises a Remove
                    // and an Add notification for it. The list is then copied into a new
                    // collection, and assigning that collection raises PropertyChanged for
                    // Eligibilities and runs Validate inside the setter.
                    var index = Eligibilities.IndexOf(SelectedEligibility);
                    Eligibilities.RemoveAt(index);
                    Eligibilities.Insert(index, removed);
                    var tmp = new ObservableCollection<RailroadEligibility>(Eligibilities);
                    Eligibilities = tmp;
                    this.Validate();
                }

                // After save no row is selected, so another edit starts by selecting a row again.
                // The remaining lines close the popup and give focus back to the main form.
                SelectedEligibility = null;

                ShowAddEligiblity = false;
                isAddingNewEligibility = false;
                SetSecondaryFocus = false;
                SetDefaultFocus = true;

            }

        }

        private void OnCancelEligibilityCommand()
        {
            // On cancel a new, unsaved eligibility is discarded, while an edited one keeps its
            // selection. Edits are lost because they live only in EligibilityViewModel until save.
            if (isAddingNewEligibility)
            {
                SelectedEligibility = null;
            }

            // Cancel leaves CrudManager and the list as they were, because nothing from the popup
            // has been copied yet.
            isAddingNewEligibility = false;
            ShowAddEligiblity = false;
            this.Validate();
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        /// <summary>
        /// Only transient, unsaved eligibilities can be removed. Saved ones are inactivated
        /// instead, as CanInactivateEligibility allows the opposite case.
        /// </summary>
        private static bool CanRemoveEligibility(RailroadEligibility eligibility)
        {
            // For any non-null row exactly one of remove or inactivate is enabled, split on
            // Transient.
            return eligibility != null && eligibility.Transient;
        }

        private void OnRemoveEligibility(RailroadEligibility eligibility)
        {
            // The removal runs only inside the confirmation callback. If the user declines, the
            // list and CrudManager are unchanged.
            ConfirmationRequest.Raise(new Confirmation
            {
                Title = "Confirm Remove",
                Content = "Are you sure you want to remove."
            },
                      conf =>
                      {
                          if (conf.Confirmed)
                          {

                              // The model goes to CrudManager with EligibilityRemoveCriteria,
                              // which identifies unsaved entries by start date, and is then taken
                              // out of the bound list.
                              CrudManager.RemoveModel(eligibility, EligibilityRemoveCriteria);

                              Eligibilities.Remove(eligibility);

                              // Removing in place bypasses the Eligibilities setter, so validation
                              // is triggered here.
                              this.Validate();

                              isAddingNewEligibility = false;
                              SetSecondaryFocus = false;
                              SetDefaultFocus = true;
                          }

                      });
        }

        /// <summary>
        /// Transient eligibilities carry no ID, so an added entry is matched by calendar date of
        /// StartDate. If either date is null, nothing matches.
        /// </summary>
        private static bool EligibilityRemoveCriteria(Model<string> added, Model<string> model)
        {
            // Both arguments are cast directly, so this criteria expects only RailroadEligibility
            // instances. Two unsaved entries starting on the same day at different times compare
            // equal, because only the date part is checked.
            var a = (RailroadEligibility)added;
            var m = (RailroadEligibility)model;
            if (a.StartDate.HasValue && m.StartDate.HasValue)
            {
                return a.StartDate.Value.Date == m.StartDate.Value.Date;
            }
            return false;
        }

        private static bool CanInactivateEligibility(RailroadEligibility eligibility)
        {
            // Only saved eligibilities can be inactivated, because inactivation changes an
            // existing stored period.
            return eligibility != null && !eligibility.Transient;
        }

        private void OnInactivateEligibility(RailroadEligibility eligibility)
        {
            ConfirmationRequest.Raise(new Confirmation
            {
                Title = "Confirm Inactivate",
                Content = "Are you sure you want to inactivate this eligibility?"
            },
                                      conf =>
                                      {
                                          if (conf.Confirmed)
                                          {
                                              // Inactivating sets EndDate equal to StartDate,
                                              // giving the eligibility a zero-length period. It is
                                              // registered as updated only once.
                                              SelectedEligibility.EndDate = SelectedEligibility.StartDate;
                                              if (!CrudManager.UpdatedModels.Contains(SelectedEligibility))
                                              {
                                                  CrudManager.AddOrUpdateModel(SelectedEligibility);
                                              }

                                              // this is a hack to notify an edit
                                              // not sure why these four lines of code need to be added for the refresh to work
                                              var removed = SelectedEligibility;
                                              // The same remove, reinsert and replace sequence as
                                              // in the save path makes the grid show the new end
                                              // date, and the setter validates once before the
                                              // explicit call below.
                                              var index = Eligibilities.IndexOf(SelectedEligibility);
                                              Eligibilities.RemoveAt(index);
                                              Eligibilities.Insert(index, removed);
                                              var tmp = new ObservableCollection<RailroadEligibility>(Eligibilities);
                                              Eligibilities = tmp;

                                              this.Validate();

                                              // Inactivation closes no popup, but it still resets
                                              // the add flag and moves focus back to the main
                                              // form, as save does.
                                              isAddingNewEligibility = false;
                                              SetSecondaryFocus = false;
                                              SetDefaultFocus = true;
                                          }

                                      });

        }

        private void OnInactivate()
        {
            // Unlike OnInactivateEligibility, this runs over every row in the list, saved or
            // transient, and does not change the selection.
            ConfirmationRequest.Raise(new Confirmation
            {
                Title = "Inactivate Railroad Insurance",
                Content = "Are you sure you want to inactivate this railroad insurance?"
            },
                                      conf =>
                                      {
                                          if (conf.Confirmed)
                                          {
                                              // Every eligibility is closed the same way, and a
                                              // new collection is assigned so that binding and
                                              // validation see the change.
                                              var temp = new ObservableCollection<RailroadEligibility>();
                                              foreach (var e in Eligibilities)
                                              {
                                                  e.EndDate = e.StartDate;
                                                  // Each closed period is registered with CrudManager
                                                  // once. Nothing is sent here, and the closed periods
                                                  // go out with the next save.
                                                  if (!CrudManager.UpdatedModels.Contains(e))
                                                  {
                                                      CrudManager.AddOrUpdateModel(e);
                                                  }
                                                  temp.Add(e);
                                              }
                                              this.Eligibilities = temp;
                                          }

                                      });
        }

        private void OnAddMspSurvey()
        {
            // A fresh survey view model clears the popup, and the null selection lets
            // OnSaveMspSurvey create the new MspSurvey.
            MspShortSurveyViewModel = new MspShortSurveyViewModel();
            SelectedMspSurvey = null;
            // This setter also recomputes IsDisplayingPopup, which opens the survey popup.
            IsTakingMspShortSurvey = true;
            IsAddingNewMspSurvey = true;
        }

        /// <summary>
        /// Only surveys not yet saved can be removed.
        /// </summary>
        private static bool CanRemoveMspSurvey(MspSurvey survey)
        { 
            // A saved survey has no remove path on this screen.
            return survey != null && survey.Transient;
        }

        private void OnRemoveMspSurvey(MspSurvey survey)
        {
            // The add flag is cleared before asking, so it is cleared whether or not the user
            // confirms.
            IsAddingNewMspSurvey = false;
            ConfirmationRequest.Raise(new Confirmation
            {
                Title = "Medicare",
                Content = "Are you sure you want to remove the selected Msp Survey."
            },
                                      conf =>
                                      {
                                          if (conf.Confirmed)
                                          {

                                              // Unsaved surveys are matched by equal
                                              // DateSurveyGiven and SignatureDate, and only when
                                              // both IDs are empty.
                                              CrudManager.RemoveModel(SelectedMspSurvey, (added, model) =>
                                              {
                                                  var a = added as MspSurvey;
                                                  var m = model as MspSurvey;
                                                  if (a != null && m != null && string.IsNullOrEmpty(a.ID) && string.IsNullOrEmpty(m.ID))
                                                  {
                                                      if (a.DateSurveyGiven == m.DateSurveyGiven)
                                                      {
                                                          return a.SignatureDate == m.SignatureDate;
                                                      }
                                                      return false;
                                                  }
                                                  return false;
                                              });

                                              // After CrudManager is updated, the survey leaves
                                              // the bound list and the selection is cleared.
                                              MspSurveys.Remove(SelectedMspSurvey);
                                              SelectedMspSurvey = null;
                                          }
                                      });
        }

        private void OnCancelMspSurvey()
        {
            // Replacing the popup's view model throws away its values. The listed survey is
            // unchanged because edits live only in the popup until save.
            IsAddingNewMspSurvey = false;
            MspShortSurveyViewModel = new MspShortSurveyViewModel();
            SelectedMspSurvey = null;
            IsTakingMspShortSurvey = false;
        }

        private void OnSaveMspSurvey()
        {
            // An invalid popup copies nothing and stays open.
            if (MspShortSurveyViewModel.IsViewModelValid())
            {
                // A new MspSurvey is created only when adding. When editing, the selected survey
                // is mapped over in place.
                if (IsAddingNewMspSurvey)
                {
                    SelectedMspSurvey = new MspSurvey();
                }

                // The popup values are mapped onto the survey, and its patient is then set on
                // every save to a new Patient that carries only this screen's PatientId.
                Mapper.Map(MspShortSurveyViewModel, SelectedMspSurvey);
                SelectedMspSurvey.Patient = new Patient
                {
                    ID = base.PatientId
                };
                // The reason is copied from the reference list by id. An id not found in the list
                // sets the reason to null, and an empty id leaves the reason as it was.
                if (!String.IsNullOrEmpty(MspShortSurveyViewModel.MedicareSecondaryReasonId))
                {
                    var reason = MspSecondaryReasonList.FirstOrDefault(
                        x => x.Id == MspShortSurveyViewModel.MedicareSecondaryReasonId);
                    SelectedMspSurvey.MedicareSecondaryReason = reason == null ? null : new MedicareSecondaryReason
                    {
                        Id = reason.Id,
                        Code = reason.Code,
                        Name = reason.Name
                    };
                }

                // The same rule applies to surveys, using Transient in place of an empty ID.
                if (!SelectedMspSurvey.Transient || !CrudManager.AddedModels.Contains(SelectedMspSurvey))
                {
                    //not new and added
                    CrudManager.AddOrUpdateModel(SelectedMspSurvey);
                }

                // A survey not yet in the list is inserted at index 0, so the most recently added
                // survey appears first.
                if (!MspSurveys.Contains(SelectedMspSurvey))
                {
                    //survey is added this session then there is some issue with telerik mapping the new selectedMspSurvey to 
                    //MspSurveys
                      MspSurveys.Insert(0, SelectedMspSurvey);
                    this.Validate();
                }
                else
                {
                    //this is a hack to notify an edit
                    //not sure why these four lines of code need to be added for the refresh to work
                    var removed = SelectedMspSurvey;
                    // Same refresh sequence as for eligibilities, but the MspSurveys setter does
                    // not validate, so Validate is called explicitly afterwards.
                    var index = MspSurveys.IndexOf(SelectedMspSurvey);
                    MspSurveys.RemoveAt(index);
                    MspSurveys.Insert(index, removed);
                    var tmp = new ObservableCollection<MspSurvey>(MspSurveys);
                    MspSurveys = new ObservableCollection<MspSurvey>(tmp);
                    this.Validate();
                }

                // The popup gets a fresh view model and PropertyChanged for MspSurveys is raised
                // once more before the flags close the popup.
                MspShortSurveyViewModel = new MspShortSurveyViewModel();
                RaisePropertyChanged(() => MspSurveys);
                SelectedMspSurvey = null;
                IsTakingMspShortSurvey = false;
                IsAddingNewMspSurvey = false;
                SetSecondaryFocus = false;
                SetDefaultFocus = true;

            }
        }

        private static bool CanEditMspSurvey(MspSurvey survey)
        {
            // Any non-null survey can be opened for editing, including a saved one.
            return survey != null;
        }

        private void OnEditMspSurvey(MspSurvey survey)
        {
            // Editing copies the survey into a fresh popup model and leaves SelectedMspSurvey as
            // it is, so save maps over whichever survey is selected at that time.
            IsAddingNewMspSurvey = false;
            MspShortSurveyViewModel = new MspShortSurveyViewModel();
            Mapper.Map(survey, MspShortSurveyViewModel);
            IsTakingMspShortSurvey = true;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // IsBusy stays true until the load callback clears it, so if any combined source never
            // produces a value the screen stays busy.
            IsBusy = true;
            if (InsuranceId != null)
            {
                // A non-null InsuranceId loads the stored record, and a null one prepares a new
                // record.
                GetExistingInsurance();
            }
            else
            {
                GetNewInsuranceInformation();
            }
        }

        private void GetExistingInsurance()
        {
            var prefix = Ref.RailroadPrefix;
            var beneficiary = Ref.RailroadBeneficiary;
            var msp = Ref.MedicareSecondaryReason;
            var gender = Ref.Sex;
            // The stored record is requested with InsuranceId as its key and becomes the fifth
            // combined source.
            var x = DataQueryService.GetDataItem<RailroadEligible>("RailroadEligible", InsuranceId, true, 5);

            // CombineLatest waits until all five sources have produced a value. The indexes follow
            // the argument order: prefix, beneficiary, MSP reason, gender, then the record.
            Observable.CombineLatest<object>(prefix, beneficiary, msp, gender, x).Subscribe(xlist =>
            {
                // The as casts give null when a value has another type, so the matching property
                // ends up null instead of the load throwing.
                PrefixList = xlist[0] as List<ReferenceData>;
                BeneficiaryList = xlist[1] as List<ReferenceData>;
                MspSecondaryReasonList = xlist[2] as List<ReferenceData>;
                GenderList = xlist[3] as List<ReferenceData>;
                RailroadEligible = xlist[4] as RailroadEligible;

                // The patient's data comes from an open patient tile only. When the tile is not
                // open, PatientInformation is null and the MBI keeps its mapped value.
                PatientInformation = PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId)
               ? PatientWorkspaceService.OpenPatientTiles[PatientId]
               : null;

                if (PatientInformation != null && !string.IsNullOrEmpty(PatientInformation.MbiNumber))
                {
                    MbiNumber = PatientInformation.MbiNumber;
                }

                // Dirty tracking starts only after the loaded values are mapped in, so loading
                // itself does not count as an edit.
                this.BeginDirtyTracking();
                // Because CombineLatest calls back again whenever any source emits after the first
                // round, a later value would remap the record and restart dirty tracking.
                IsBusy = false;
                SetDefaultFocus = true;
            });
        }

        private void GetNewInsuranceInformation()
        {
            var prefix = Ref.RailroadPrefix;
            var beneficiary = Ref.RailroadBeneficiary;
            var msp = Ref.MedicareSecondaryReason;
            var gender = Ref.Sex;
            var x = DataQueryService.GetDataItem<Insurer>("Insurer", AddInsurerId, false, 5);
            // For a new record the insurer is loaded by AddInsurerId, and name, birth date and MBI
            // are taken from the open patient tile when one exists.
            Observable.CombineLatest<object>(prefix, beneficiary, msp, gender, x).Subscribe(xlist =>
            {

                PrefixList = xlist[0] as List<ReferenceData>;
                BeneficiaryList = xlist[1] as List<ReferenceData>;
                MspSecondaryReasonList = xlist[2] as List<ReferenceData>;
                GenderList = xlist[3] as List<ReferenceData>;
                // The insurer is stored directly because a new record has no record to map it
                // from.
                Insurer = xlist[4] as Insurer;

                PatientInformation = PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId)
                    ? PatientWorkspaceService.OpenPatientTiles[PatientId]
                    : null;

                if (PatientInformation != null)
                {

                    // Each assignment goes through a validating setter, so the form is validated
                    // with the patient's name and birth date already filled.
                    RailroadName = PatientInformation.ActualName;
                    RailroadDateOfBirth = PatientInformation.DateOfBirth;


                    if (!string.IsNullOrEmpty(PatientInformation.MbiNumber))
                    {
                        MbiNumber = PatientInformation.MbiNumber;
                    }
                }

                // A new record starts with an empty list and the add-eligibility popup already
                // open. Gender is set after OnAddEligibility because that method overwrites the
                // popup's fields.
                Eligibilities = new ObservableCollection<RailroadEligibility>();
                OnAddEligibility(string.Empty);
                EligibilityViewModel.Gender = (PatientInformation != null ? PatientInformation.Sex : null);
                // This marks the record as not yet stored. ExecuteDefaultCommand still chooses
                // between add and change by InsuranceId.
                IsRailroadTransient = true;
                // Dirty tracking starts after the popup is opened and the patient values are
                // copied in, so this prefill does not count as an edit.
                BeginDirtyTracking();
                IsBusy = false;
                SetDefaultFocus = true;
            });
        }
        #endregion

        #region Constructor

        public RailRoadEditViewModel()
        {
            // Both focus flags start false, and the load callbacks set default focus once the data
            // is in.
            SetDefaultFocus = false;
            SetSecondaryFocus = false;

            isAddingNewEligibility = false;
            ShowAddEligiblity = false;
            // The export is NonShared, so each import gets its own instance, with its own
            // CrudManager and popup view model, and change tracking is never shared between
            // screens.
            CrudManager = new ModelCrudManager<string>();
            // AddSiteValidationRules casts Validator to this type, so it must stay a
            // RailroadEditViewModelValidator.
            Validator = new RailroadEditViewModelValidator();
            EligibilityViewModel = new RailroadEligibilityViewModel();
            // Lists that bindings and survey saves read are created empty, so they are not null
            // before loading finishes.
            MspSurveys = new ObservableCollection<MspSurvey>();
            MspSecondaryReasonList = new List<ReferenceData>();
            PersonSearchResults = new ObservableCollection<Person>();
            // Eligibility dates range from 1960-01-01 up to two years after today. Both limits are
            // fixed when the view model is created.
            MinEligibilityDate = DateTime.Parse("1/1/1960");
            // The upper bound is two years after the day the view model is created.
            MaxEligibilityDate = DateTime.Today.AddYears(2);
            TodayDate = DateTime.Today;
            MinDate = new DateTime(1870, 12, 31);

            GroupInsuranceSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnGroupInsuranceSearch);
            GroupInsuranceSearchResults = new ObservableCollection<EmployerGroupInsurance>();


            InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnInsurerSearch);
            InsurerSearchResults = new ObservableCollection<Insurer>();



            //Eligibility and survey buttons
            AddEligibilityCommand = new DelegateCommand<string>(OnAddEligibility);
            // Edit, remove and inactivate pass the row through their Can method. Edit accepts any
            // row, while remove and inactivate split rows on Transient.
            EditEligibilityCommand = new DelegateCommand<RailroadEligibility>(OnEditEligibility, CanEditEligibility);
            RemoveEligibilityCommand = new DelegateCommand<RailroadEligibility>(OnRemoveEligibility, CanRemoveEligibility);
            SaveEligibilityCommand = new DelegateCommand(OnSaveEligibilityCommand);
            CancelEligibilityCommand = new DelegateCommand(OnCancelEligibilityCommand);
            InactivateCommand = new DelegateCommand(OnInactivate);
            InactivateEligibilityCommand = new DelegateCommand<RailroadEligibility>(OnInactivateEligibility, CanInactivateEligibility);

            // The add, save and cancel survey commands take no parameter and act on
            // SelectedMspSurvey and the popup view model.
            AddMspSurveyCommand = new DelegateCommand(OnAddMspSurvey);
            EditMspSurveyCommand = new DelegateCommand<MspSurvey>(OnEditMspSurvey, CanEditMspSurvey);
            SaveMspSurveyCommand = new DelegateCommand(OnSaveMspSurvey);
            CancelMspSurveyCommand = new DelegateCommand(OnCancelMspSurvey);
            RemoveMspSurveyCommand = new DelegateCommand<MspSurvey>(OnRemoveMspSurvey, CanRemoveMspSurvey);

            PersonSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPersonSearch);
            // Person search and selection feed the CompletedBy value used in the survey popup.
            PersonSelectedItemCommand = new DelegateCommand<Person>(OnPersonSelectedItemCommand);

            // Setting both selections to null here leaves IsSelectedEligibilityTransient false,
            // because the setter skips null.
            SelectedEligibility = null;
            SelectedMspSurvey = null;
        }

        #endregion

        #region Load/Remove etc Event Handlers Methods
        private void OnPersonSelectedItemCommand(Person item)
        {
            // Clearing the selection yields a person with a null Id, which resets CompletedBy. A
            // selected person with an Id does not set it here.
            if (item.Id == null)
            {
                CompletedBy = null;
            }
        }

        #endregion

        #region Insurance Default Command
        
        /// <summary>
        /// Save runs in a fixed order: close when nothing changed, require at least one
        /// eligibility, validate, build the messages, then send them.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits the workspace closes at once and nothing is sent.
            if (!IsDirty)
            {
                // KeepAlive is cleared before the workspace is reset, the same order used after a
                // successful save.
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            // If no eligibility exists yet, saving opens the add-eligibility popup instead of
            // validating or sending.
            if (Eligibilities.Count < 1)
            {
                // These early returns leave DefaultCommandCompletedObserver untouched. Only the
                // send path below completes it.
                OnAddEligibility(string.Empty);
                return;
            }


            // The screen-level Validate result decides whether anything is sent, and a failure
            // returns without building messages.
            if (!Validate())
            {
                return;
            }

            // A non-empty InsuranceId means the railroad record already exists, so the parent goes
            // out as a change message followed by one change, add or remove message per
            // eligibility. Without it, one add message carries the new eligibilities inside it.
            if (!string.IsNullOrEmpty(InsuranceId))
            {
                // Mapper.Map fills the change message from this view model, and then InsurerId and
                // RailroadId are set from the selected Insurer and InsuranceId.
                ChangeMessage = new ChangeRailroadEligible();
                Mapper.Map(this, ChangeMessage);
                ChangeMessage.InsurerId = Insurer.ID;
                ChangeMessage.RailroadId = InsuranceId;

                Messages = new List<IMessage>()
                {
                    ChangeMessage
                };

                // Updated eligibilities become change messages keyed by their own ID. Adds and
                // removes follow, and all three take InsuranceId as the parent.
                foreach (var x in CrudManager.UpdatedModels.Where(x => x is RailroadEligibility))
                {
                    var changeEligMessage = new ChangeRailroadEligibility();
                    Mapper.Map(x as RailroadEligibility, changeEligMessage);
                    // EligibilityId is set from the model's ID after mapping, so it does not
                    // depend on the mapping configuration.
                    changeEligMessage.EligibilityId = x.ID;
                    changeEligMessage.ParentId = InsuranceId;
                    Messages.Add(changeEligMessage);
                }

                foreach (var x in CrudManager.AddedModels.Where(x => x is RailroadEligibility))
                {
                    // For a stored record each added eligibility is a separate message that
                    // carries ParentId, while the new-record path nests them inside the record
                    // message.
                    var addEligMessage = new AddRailroadEligibility();
                    Mapper.Map(x as RailroadEligibility, addEligMessage);
                    addEligMessage.ParentId = InsuranceId;
                    Messages.Add(addEligMessage);
                }

                foreach (var x in CrudManager.RemovedModels.Where(x => x is RailroadEligibility))
                {
                    // A remove message carries only the eligibility ID and the parent, and the
                    // model's other values are not mapped.
                    var removeEligMessage = new RemoveRailroadEligibility();
                    removeEligMessage.EligibilityId = x.ID;
                    removeEligMessage.ParentId = InsuranceId;
                    Messages.Add(removeEligMessage);
                }
            }
            else
            {
                // The new record's message is mapped from this view model, and InsurerId is copied
                // from the insurer loaded by AddInsurerId.
                var message = new AddRailroadEligible();
                Mapper.Map(this, message);
                message.InsurerId = Insurer.ID;
                var eligibilities = new List<AddRailroadEligibility>();
                // For a new record only the added eligibilities are sent. Plan, gender and group
                // insurance are flattened to their ids by hand, and the group insurance ID is
                // converted to a string.
                foreach (var x in CrudManager.AddedModels.Where(x => x is RailroadEligibility))
                {
                    var e = x as RailroadEligibility;
                    var add = new AddRailroadEligibility();
                    Mapper.Map(e, add);
                    if(e != null)
                    {
                        if (e.Plan != null)
                        {
                            // Plan, gender and group insurance are read only when set. A null
                            // object leaves the matching id at its default.
                            add.PlanId = e.Plan.ID;
                        }
                        if (e.Gender != null)
                        {
                            add.GenderId = e.Gender.Id;
                        }
                        if (e.GroupInsurance != null)
                        {
                            // A group insurance ID of 42 goes out as the string "42".
                            add.GroupInsuranceId = e.GroupInsurance.ID.ToString();
                        }
                    }
                    eligibilities.Add(add);
                }
                // Updated and removed eligibilities are not sent on this path. Only the added ones
                // travel, nested in the record message.
                message.Eligibilities = eligibilities;
                Messages = new List<IMessage>();
                Messages.Add(message);
            }

            //adds
            foreach (var x in CrudManager.AddedModels.Where(x => x is MspSurvey))
            {
                var addMspSurveyMessage = new AddMspSurvey();
                var survey = x as MspSurvey;
                if (survey != null)
                {
                    Mapper.Map(survey, addMspSurveyMessage);
                    Messages.Add(addMspSurveyMessage);
                }
            }
            // An updated survey that is still transient has never been stored, so it is sent as an
            // add rather than a change.
            foreach (var x in CrudManager.UpdatedModels.Where(x => x is MspSurvey))
            {
                // Transient decides the message type: a stored survey goes out as a change, and an
                // unsaved one goes out as an add.
                if (!x.Transient)
                {

                    var updateMspSurveyMessage = new ChangeMspSurvey();
                    var survey = x as MspSurvey;
                    if (survey != null)
                    {
                        Mapper.Map(survey, updateMspSurveyMessage);
                        Messages.Add(updateMspSurveyMessage);
                    }
                }
                else
                {

                    var addMspSurveyMessage = new AddMspSurvey();
                    var survey = x as MspSurvey;
                    if (survey != null)
                    {
                        Mapper.Map(survey, addMspSurveyMessage);
                        Messages.Add(addMspSurveyMessage);
                    }
                }
            }

            // Only the first response decides the outcome: success publishes the change events and
            // closes the workspace, an error shows the message whose resource key is the response
            // code, and any other response type leaves the screen open. The default-command
            // observer is completed in every case.
            MessageService.Execute(Messages.ToArray())
                .Subscribe(res =>
                {
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        // Three events tell other parts of the patient workspace that the railroad
                        // data, the MSP data and the insurance profile changed.
                        EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId, AlternateResourceData.Railroad));
                        EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId, AlternateResourceData.MSP));
                        EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.PatientInsurance));
                        KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                    }
                    if (res[0].ResponseType == ResponseType.Error)
                    {
                        // The response code doubles as the resource key in
                        // PatientInsuranceErrorStrings, and the text found there is shown under
                        // the Railroad Insurance title.
                        var error = res[0].ResponseCode;
                        RaiseErrorNotification("Railroad Insurance", PatientInsuranceErrorStrings.ResourceManager.GetString(error), null);
                    }
                    // The observer is completed whatever the response type, after any success or
                    // error handling has run.
                    DefaultCommandCompletedObserver.OnCompleted();
                });
        }

        /// <summary>
        /// The filter is deferred, so it runs when AddRequiredRules enumerates it. String Equals is
        /// ordinal and case-sensitive, so only the upper-case name as written matches.
        /// </summary>
        protected override void AddSiteValidationRules()
        {
            // Site-specific required fields for this screen are taken from entries named "RAILROAD
            // ELIGIBLE".
            var rule = MandatoryFields
                .Where(file => file.SiteRequiredFileName.Equals("RAILROAD ELIGIBLE"));

            ((RailroadEditViewModelValidator)Validator).AddRequiredRules(rule);
        }

        #endregion

        /// <summary>
        /// The people who may have completed the survey (PersonSearch/Search).
        /// </summary>
        private void OnPersonSearch(AutoCompleteSearchCommandArgs args)
        {
            // Same pattern as the other searches: the text goes to the PersonSearch Search query,
            // and matching people fill PersonSearchResults.
            SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, PersonSearchResults);
        }
    }
}
