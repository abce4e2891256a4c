/*
 * Edits a patient's language data in a workspace view. Initialize loads two reference lists and
 * the patient's demographics together, then fills the bound properties. Autocomplete and selection
 * commands then change the primary, preferred and other-language values, and ExecuteDefaultCommand
 * sends the result as a single ChangePatientLanguage message. Each setter of a validated value,
 * and each change to SelectedOtherLanguages, calls Validate, so the validator set in the
 * constructor sees every intermediate state. Dirty tracking starts only after the loaded values
 * are in place, and saving is skipped entirely when nothing is dirty.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Validators;
using FluentValidation;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Common.Messages;
using System.Reactive.Disposables;

#endregion


namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Class LanguagesEditViewModel
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed partial class LanguagesEditViewModel : PatientWorkspaceEditViewModel
    {

        #region Declarations

        /// <summary>
        /// Results list bound to the primary-language autocomplete; the constructor replaces it
        /// with an empty collection.
        /// </summary>
        private ObservableCollection<Languages> languageSearchResults;

        private ObservableCollection<Languages> preferredLanguageSearchResults;

        private ObservableCollection<Languages> otherLanguageSearchResults;

        /// <summary>
        /// The language chosen as preferred; Initialize loads it from the demographics, and it is
        /// sent when saving.
        /// </summary>
        private Languages preferredLanguage;

        private Languages primaryLanguage;

        /// <summary>
        /// Selected id from InterpreterRequiredList. Initialize sets it to an empty string when the
        /// patient has no value, and the primary-language logic may set it to null.
        /// </summary>
        private string interpreterRequiredId;

        private string englishProficiencyId;

        /// <summary>
        /// The language currently picked in the other-language autocomplete and waiting to be
        /// added; it drives CanAddOtherLanguage.
        /// </summary>
        private Languages selectedOtherLanguageItem;

        private bool canAddOtherLanguage;

        private bool showInterpreterRequired;

        private bool showProficiencyRequired;

        private bool proficiencyEnabled;

        private List<ReferenceData> englishProficiencyList;

        private List<ReferenceData> interpreterRequiredList;
        /// <summary>
        /// Languages the patient also speaks. The constructor creates it once and hooks its
        /// CollectionChanged, so assigning a new collection through the setter would leave the new
        /// one unhooked.
        /// </summary>
        private ObservableCollection<Languages> selectedOtherLanguages;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguagesEditViewModel"/> class.
        /// </summary>
        public LanguagesEditViewModel()
        {
            // The validator is assigned first because the property setters below and the
            // collection handler call Validate.
            Validator = new LanguageEditViewModelValidator();

            LanguageSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnLanguageSearch);
            // LanguageSelectedCommand and PrimaryLanguageSelected both run the same handler, so
            // either binding produces the same primary-language rules.
            LanguageSelectedCommand = new DelegateCommand<Languages>(ExecutePrimaryLanguageSelected);

            AddOtherLanguageCommand = new DelegateCommand(OnAddOtherLanguage);
            OtherLanguageSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnOtherLanguageSearch);
            OtherLanguageSelectedCommand = new DelegateCommand<Languages>(ExecuteOtherLanguageSelected);

            PreferredLanguageSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPreferredLanguageSearch);
            PreferredLanguageSelectedCommand = new DelegateCommand<Languages>(ExecutePreferredLanguageSelected);

            RemoveOtherLanguageCommand = new DelegateCommand<object>(OnRemoveOtherLanguage);

            SelectedOtherLanguages = new ObservableCollection<Languages>();
            OtherLanguageSearchResults = new ObservableCollection<Languages>();
            LanguageSearchResults = new ObservableCollection<Languages>();
            PreferredLanguageSearchResults = new ObservableCollection<Languages>();

            // The handler is hooked before any items are added, so the AddRange in Initialize also
            // triggers revalidation.
            SelectedOtherLanguages.CollectionChanged += OnSelectedOtherLanguagesChanged;

            ErrorsChanged += OnErrorsChanged;

            // All three flags start true; nothing in this class sets them to any other value.
            ShowProficiencyRequired = true;
            ShowInterpreterRequired = true;
            ProficiencyEnabled = true;

            PrimaryLanguageSelected = new DelegateCommand<Languages>(ExecutePrimaryLanguageSelected);
            PreferredLanguageSelected = new DelegateCommand<Languages>(ExecutePreferredLanguageSelected);
            OtherLanguageSelected = new DelegateCommand<Languages>(ExecuteOtherLanguageSelected);
        }

        #region Primary Language

        public ICommand LanguageSearchCommand { get; private set; }

        public ICommand LanguageSelectedCommand { get; private set; }

        public ICommand PreferredLanguageSearchCommand { get; private set; }

        public ICommand PreferredLanguageSelectedCommand { get; private set; }

        public ICommand OtherLanguageSearchCommand { get; private set; }

        public ICommand OtherLanguageSelectedCommand { get; private set; }

        public void ExecuteLanguageSelectedCommand(Languages language)
        {
            if (language.ID == null)
                PrimaryLanguage = null;
        }

        public void ExecutePreferredLanguageSelectedCommand(Languages language)
        {
            if (language.ID == null)
                PrimaryLanguage = null;
        }

        public void ExecuteOtherLanguageSelectedCommand(Languages language)
        {
            if (language.ID == null)
                PrimaryLanguage = null;
        }

        public ObservableCollection<Languages> LanguageSearchResults
        {
            get
            {
                return languageSearchResults;
            }

            set
            {
                languageSearchResults = value;
                RaisePropertyChanged(() => LanguageSearchResults);
            }
        }

        public ObservableCollection<Languages> PreferredLanguageSearchResults
        {
            get
            {
                return preferredLanguageSearchResults;
            }

            set
            {
                preferredLanguageSearchResults = value;
                RaisePropertyChanged(() => PreferredLanguageSearchResults);
            }
        }

        public ObservableCollection<Languages> OtherLanguageSearchResults
        {
            get
            {
                return otherLanguageSearchResults;
            }

            set
            {
                otherLanguageSearchResults = value;
                RaisePropertyChanged(() => OtherLanguageSearchResults);
            }
        }

        public ICommand AddOtherLanguageCommand { get; private set; }

        public ICommand RemoveOtherLanguageCommand { get; private set; }

        public ICommand PrimaryLanguageSelected { get; private set; }

        public ICommand PreferredLanguageSelected { get; private set; }

        public ICommand OtherLanguageSelected { get; private set; }

        /// <summary>
        /// Called when [add other language].
        /// </summary>
        private void OnAddOtherLanguage()
        {
            // Nothing is picked in the autocomplete, so there is nothing to add.
            if (SelectedOtherLanguageItem == null) return;

            // The list receives a copy holding only ID, Code and Name, not the autocomplete's own
            // instance.
            var newLang = new Languages
                              {
                                  ID = SelectedOtherLanguageItem.ID,
                                  Code = SelectedOtherLanguageItem.Code,
                                  Name = SelectedOtherLanguageItem.Name
                              };

            // Duplicates are rejected by ID. For example, if a language with ID "7" is already
            // listed, picking it again adds nothing, but the picker is still cleared below.
            if (SelectedOtherLanguages.All(x => x.ID != newLang.ID))
            {
                SelectedOtherLanguages.Add(newLang);
            }

            // Clearing the pick also sets CanAddOtherLanguage to false through the property
            // setter.
            SelectedOtherLanguageItem = null;
        }

        /// <summary>
        /// Called when [remove other language].
        /// </summary>
        /// <param name="obj">The language to be removed.</param>
        private void OnRemoveOtherLanguage(object obj)
        {
            // The command parameter is untyped; anything that is not a Languages instance is
            // ignored.
            var otherLanguage = obj as Languages;

            if (otherLanguage == null) return;

            // Confirm the delete before actually deleting it from the list.
            ConfirmationRequest.Raise(
                new Confirmation
                {
                    Content = string.Format("Are you sure you would like to remove {0} from Other Languages?", otherLanguage.Name),
                    Title = "Remove Other Language"
                },
                confirm =>
                    {
                        // Removal happens only inside the confirmation callback, so a cancelled
                        // dialog leaves the list unchanged.
                        if (confirm.Confirmed) SelectedOtherLanguages.Remove(otherLanguage);
                    });
        }

        /// <summary>
        /// Executes the primary language selected.
        /// </summary>
        /// <param name="lang">The lang.</param>
        private void ExecutePrimaryLanguageSelected(Languages lang)
        {
            // Null selections, such as a cleared autocomplete, leave every value unchanged.
            if (lang == null) return;

            //The user changed the primary language from something other than english
            //to english but there AREN'T any english languages in the selected list

            //if required set to null
            if (PrimaryLanguage != null && PrimaryLanguage.Code != "144" && lang.Code == "144")
            {
                // When the primary language changes from some other code to "144", the proficiency
                // id is kept only if an other-language entry also has code "144". For example,
                // with the old code "100", new code "144", no "144" in the other list and
                // proficiency "2", the proficiency id becomes null.
                bool containsEnglish = SelectedOtherLanguages.Any(x => x.Code == "144");

                if (!containsEnglish && EnglishProficiencyId != null)
                {
                    EnglishProficiencyId = null;
                }
            }

            // The interpreter id is cleared on the same change to "144", but without checking the
            // other-language list.
            if (PrimaryLanguage != null && PrimaryLanguage.Code != "144" && lang.Code == "144" && InterpreterRequiredId != null)
            {
                InterpreterRequiredId = null;
            }

            // The primary language is assigned only after the checks above, because they compare
            // against the previous value.
            PrimaryLanguage = lang;

            // Automatically select the preferred language if the user selects refused.
            if (lang.Code == "654")
            {
                // Clear the preferred Collection because we will be setting the primary.
                if (PreferredLanguage != null)
                {
                    PreferredLanguage = null;
                }

                // PreferredLanguage is first set to null and then to lang, so it raises two change
                // notifications and runs Validate twice. After this, primary and preferred hold
                // the same instance.
                PreferredLanguage = lang;

                //The values wont matter.
                //This is for display purpose only.
                EnglishProficiencyId = "NA";

                // For code "654" the interpreter id is always null and the proficiency id is "NA",
                // whatever was chosen before.
                InterpreterRequiredId = null;

                // Clear the other language you might of selected
                SelectedOtherLanguages.Clear();
            }
            else
            {
                // Process when refused is not selected
                if (SelectedOtherLanguages.Any() && SelectedOtherLanguages.Contains(lang))
                {
                    //if the item was removed from other languages, the preffered language wont change
                }
                else
                {
                    // A preferred language the user already chose is never overwritten here; it is
                    // filled from the primary language only while it is still empty.
                    if (PreferredLanguage == null)
                    {
                        PreferredLanguage = lang;
                    }
                }
            }
        }

        private void ExecutePreferredLanguageSelected(Languages lang)
        {
            if (lang == null) return;

            // A preferred language that is neither the primary language nor already listed is also
            // added to the other languages, so the preferred language always appears in one of the
            // two.
            if (lang != PrimaryLanguage && !SelectedOtherLanguages.Contains(lang))
            {
                SelectedOtherLanguages.Add(lang);
            }

            PreferredLanguage = lang;
        }

        private void ExecuteOtherLanguageSelected(Languages lang)
        {
            if (lang == null) return;

            // Unlike OnAddOtherLanguage, this adds the given instance itself and checks for
            // duplicates with Contains rather than by ID.
            if (!SelectedOtherLanguages.Contains(lang))
            {
                SelectedOtherLanguages.Add(lang);
            }
        }

        #endregion
         
        /// <summary>
        /// Gets or sets the preferred language.
        /// </summary>
        /// <value>The preferred language.</value>
        public Languages PreferredLanguage
        {
            get
            {
                return preferredLanguage;
            }

            set
            {
                preferredLanguage = value;

                RaisePropertyChanged(() => PreferredLanguage);
                // Every assignment revalidates, including the null assignments made by the
                // primary-language logic.
                Validate();
            }
        }

        public Languages PrimaryLanguage
        {
            get
            {
                return primaryLanguage;
            }

            set
            {
                // Unlike EnglishProficiencyId, there is no equality check, so assigning the same
                // language still raises a notification and runs validation.
                primaryLanguage = value;

                RaisePropertyChanged(() => PrimaryLanguage);
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the interpreter required identifier.
        /// </summary>
        /// <value>The interpreter required identifier.</value>
        public string InterpreterRequiredId
        {
            get
            {
                return interpreterRequiredId;
            }

            set
            {
                interpreterRequiredId = value;

                RaisePropertyChanged(() => InterpreterRequiredId);
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the english proficiency identifier.
        /// </summary>
        /// <value>The english proficiency identifier.</value>
        public string EnglishProficiencyId
        {
            get
            {
                return englishProficiencyId;
            }

            set
            {
                // Update could occur after close causing an invalid error
                if (englishProficiencyId == value) return;

                englishProficiencyId = value;

                RaisePropertyChanged(() => EnglishProficiencyId);
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the selected other language item.
        /// </summary>
        /// <value>The selected other language item.</value>
        public Languages SelectedOtherLanguageItem
        {
            get
            {
                return selectedOtherLanguageItem;
            }

            set
            {
                selectedOtherLanguageItem = value;

                RaisePropertyChanged(() => SelectedOtherLanguageItem);

                // The add command's enabled state follows the picker: it is true exactly when a
                // language is picked.
                CanAddOtherLanguage = value != null;

                // Any time there's a change then we need to revalidate even though the value
                // should be valid at this point.
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the can add other language.
        /// </summary>
        /// <value>The can add other language.</value>
        public bool CanAddOtherLanguage
        {
            get
            {
                return canAddOtherLanguage;
            }

            set
            {
                canAddOtherLanguage = value;
                RaisePropertyChanged(() => CanAddOtherLanguage);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show interpreter required].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [show interpreter required]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowInterpreterRequired
        {
            get
            {
                return showInterpreterRequired;
            }
            set
            {
                showInterpreterRequired = value;
                RaisePropertyChanged(() => ShowInterpreterRequired);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show proficiency required].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [show proficiency required]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowProficiencyRequired
        {
            get
            {
                return showProficiencyRequired;
            }

            set
            {
                showProficiencyRequired = value;
                RaisePropertyChanged(() => ShowProficiencyRequired);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [proficiency enabled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [proficiency enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool ProficiencyEnabled
        {
            get
            {
                return proficiencyEnabled;
            }

            set
            {
                proficiencyEnabled = value;
                RaisePropertyChanged(() => ProficiencyEnabled);
            }
        }

        /// <summary>
        /// Gets or sets the english proficiency list.
        /// </summary>
        /// <value>The english proficiency list.</value>
        public List<ReferenceData> EnglishProficiencyList
        {
            get
            {
                return englishProficiencyList;
            }

            set
            {
                englishProficiencyList = value;
                RaisePropertyChanged(() => EnglishProficiencyList);
            }
        }

        /// <summary>
        /// Gets or sets the interpreter required list.
        /// </summary>
        /// <value>The interpreter required list.</value>
        public List<ReferenceData> InterpreterRequiredList
        {
            get
            {
                return interpreterRequiredList;
            }

            set
            {
                interpreterRequiredList = value;
                RaisePropertyChanged(() => InterpreterRequiredList);
            }
        }

        /// <summary>
        /// Replacing this collection raises a notification, but only the instance created in the
        /// constructor is hooked for change events.
        /// </summary>
        public ObservableCollection<Languages> SelectedOtherLanguages
        {
            get
            {
                return selectedOtherLanguages;
            }

            set
            {
                selectedOtherLanguages = value;
                RaisePropertyChanged(() => SelectedOtherLanguages);
            }
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // Base initialization runs first; PatientId, used by the query below, is read only
            // after it.
            base.Initialize(navigationContext);

            // Query the reference data and the demographic data.
            var demographics = this.DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId, false, 5);

            // Once the model is populated, set the current values.
            var groupedObservables = Observable.CombineLatest<object>(Ref.EnglishProficiency, Ref.InterpreterRequired, demographics);

            IsBusy = true;
            groupedObservables.Subscribe(
                xList =>
                    {
                        // The items arrive in the order the sources were passed: proficiency list,
                        // interpreter list, demographics.
                        EnglishProficiencyList = (List<ReferenceData>)xList[0];
                        InterpreterRequiredList = (List<ReferenceData>)xList[1];

                        var entity = (PatientDemographics)xList[2];

                        if (entity.OtherLanguageSpoken != null)
                        {
                            // Null entries in the stored list are skipped. Each added item fires
                            // CollectionChanged and therefore runs Validate.
                            SelectedOtherLanguages.AddRange(entity.OtherLanguageSpoken.Where(x => x != null));
                        }

                        PreferredLanguage = entity.PreferredLanguage;
                        PrimaryLanguage = entity.PrimaryLanguage;
                        // A missing proficiency or interpreter value becomes an empty string
                        // rather than null.
                        EnglishProficiencyId = entity.EnglishProficiency != null ? entity.EnglishProficiency.Id : string.Empty;
                        InterpreterRequiredId = entity.InterpreterRequired != null ? entity.InterpreterRequired.Id : string.Empty;
                    },
                ex =>
                    {
                        // On failure, IsBusy is cleared and an error is shown, but dirty tracking
                        // and focus are never set up.
                        IsBusy = false;
                        RaiseErrorNotification(this.ToString(), ex.Message);
                    },
                () =>
                    {
                        IsBusy = false;
                        // Dirty tracking starts only on completion, after the loaded values are
                        // assigned, so the load itself does not mark the view dirty.
                        BeginDirtyTracking();
                        SetDefaultFocus = true;
                        SetSecondaryFocus = false;
                    });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no changes there is nothing to save; the workspace is reset straight away and
            // no message is sent.
            if (!IsDirty)
            {
                KeepAlive = false;

                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            // Invalid input stops the save; the validator reports the errors through the binding.
            if (Validate() == false)
            {
                return;
            }

            var messageList = new List<IMessage>();
            var msg = new ChangePatientLanguage();
            // AutoMapper copies the view model's mapped properties onto the message. The
            // other-language list is then rebuilt explicitly as a list of IDs. For example, two
            // listed languages with IDs "3" and "9" produce the list ["3", "9"].
            Mapper.Map(this, msg);
            msg.OtherLanguageList = new List<string>();
            foreach (var ol in SelectedOtherLanguages)
            {
                msg.OtherLanguageList.Add(ol.ID);
            }
            messageList.Add(msg);

            // Only one message is sent, so the handler below reads only the first response.
            var observable = MessageService.Execute(messageList.ToArray());
            observable.Subscribe(
                res =>
                    {
                        if (res[0].ResponseType == ResponseType.Success)
                        {
                            //Order needed to process correctly
                            EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.Languages));
                            // The profile-changed event is published before KeepAlive is cleared
                            // and the workspace is reset.
                            KeepAlive = false;
                            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                        }
                        else
                        {
                            // The response code is used as a resource key to look up the displayed
                            // error text.
                            RaiseErrorNotification(this.ToString(),
                                                   PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                        }
                    },
                ex =>
                    {
                        RaiseErrorNotification(this.ToString(), ex.Message);
                        // Both the error path and the completion path signal
                        // DefaultCommandCompletedObserver when it is set, so the caller is told
                        // the command has finished either way.
                        if (DefaultCommandCompletedObserver != null)
                        {
                            DefaultCommandCompletedObserver.OnCompleted();
                        }
                    },
                () =>
                    {
                        if (DefaultCommandCompletedObserver != null)
                        {
                            DefaultCommandCompletedObserver.OnCompleted();
                        }
                    });

        }

        #region Event Handlers

        private void OnSelectedOtherLanguagesChanged(object source, NotifyCollectionChangedEventArgs args)
        {
            // This will effect validation rules.
            RaisePropertyChanged(() => SelectedOtherLanguages);
            // Adding or removing an other language can change whether the language fields pass
            // validation, so the whole view model is revalidated.
            Validate();
        }

        private void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // Automatic Field Validation
            if (e.PropertyName.Equals("EntityError"))
            {
                // EntityError is cleared when the view has no errors at all, or when it has errors
                // but none for "EntityError". This keeps the entity-level message from outliving
                // its error.
                if (HasErrors ? GetErrors("EntityError") == null : true)
                {
                    EntityError = string.Empty;
                }
            }
        }

        #endregion
    }
}
