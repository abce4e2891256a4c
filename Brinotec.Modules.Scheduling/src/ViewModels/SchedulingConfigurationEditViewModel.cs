/*
 * Edits one clinic's scheduling configuration, which is split across general, scheduling, users
 * and letters child view models that each track their own dirty state. Initialize reads a
 * HospitalLocationId from navigation. With an id, it fetches the clinic's scheduling resource,
 * offers to create one when its ID is 0, and then loads the configuration. Without an id, the view
 * opens in create mode, where CreateClinicCommand sends a CreateClinic message and then loads the
 * new clinic. Saving turns each dirty child into command messages that go out in one
 * MessageService call, and the first response decides success or failure. HospitalLocationId is
 * the key stamped as ClinicId on every outgoing message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Input;

using AutoMapper;

using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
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
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SchedulingConfigurationEditViewModel : ConfigurationItemEditViewModel
    {
        private List<MedicalCenterDivision> completeDivisionList;
        private List<ReferenceData> stopCodeList;
        private List<FacilityTreatingSpecialty> facilityTreatingSpecialtyList;
        private List<ReferenceData> services;
        private List<MedicalCenterDivision> divisionList;
        private List<Institution> institutionList;
        private List<HospitalLocation> hospitalLocationList;
        /// <summary>
        /// Key of the clinic being edited: it comes from the navigation parameter in Initialize, or
        /// from the EntityId returned by CreateClinic.
        /// </summary>
        private string hospitalLocationId;
        private string hospitalLocationName;
        private GeneralConfigViewModel generalConfigViewModel;
        private UsersConfigViewModel usersConfigViewModel;
        private SchedulingConfigViewModel schedulingConfigViewModel;
        private LettersConfigViewModel lettersConfigViewModel;
        private ObservableCollection<HospitalLocation> principalClinicSearchResults;
        /// <summary>
        /// True once an existing clinic id was supplied; false in create mode.
        /// </summary>
        private bool isEditingClinic;
        private bool canEditClinic;

        /// <summary>
        /// Filled by MEF; ReloadClinicConfiguration pulls fresh UsersConfigViewModel and
        /// LettersConfigViewModel exports from it.
        /// </summary>
        [Import]
        public CompositionContainer Container
        {
            get;
            set;
        }

        /// <summary>
        /// Only the general and scheduling child view models are created here; the users and
        /// letters ones arrive through [Import] after construction, so they are not available
        /// inside this constructor.
        /// </summary>
        public SchedulingConfigurationEditViewModel()
        {
            Validator = new SchedulingConfigurationEditViewModelValidator();
            CanEditClinic = false;

            PrincipalClinicSearchResults = new ObservableCollection<HospitalLocation>();
            DivisionList = new List<MedicalCenterDivision>();
            StopCodeList = new List<ReferenceData>();
            FacilityTreatingSpecialtyList = new List<FacilityTreatingSpecialty>();
            InstitutionList = new List<Institution>();
            HospitalLocationList = new List<HospitalLocation>();

            GeneralConfigViewModel = new GeneralConfigViewModel();
            SchedulingConfigViewModel = new SchedulingConfigViewModel();

            // Any property change on these tabs reruns the combined validity check that feeds the
            // default command.
            GeneralConfigViewModel.PropertyChanged += TabPropertyChanged;
            SchedulingConfigViewModel.PropertyChanged += TabPropertyChanged;

            SaveCommand = new DelegateCommand(ExecuteSaveCommand, CanExecuteSave);
            PrincipalClinicSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPrincipalClinicSearch);
            CreateClinicCommand = new DelegateCommand(OnCreateClinicCommand);

            // AutoMapper matches members by name, so the letter properties must be routed
            // explicitly to the differently named ...Id members. InitializeChildViewModels relies
            // on this when it maps clinic parameters onto LettersConfigViewModel.
            Mapper.CreateMap<ClinicConfigurationParameters, LettersConfigViewModel>()
                .ForMember(dest => dest.NoShowLetterId, m => m.MapFrom(source => source.NoShowLetter))
                .ForMember(dest => dest.PreAppointmentLetterId, m => m.MapFrom(source => source.PreAppointmentLetter))
                .ForMember(dest => dest.ClinicCancellationLetterId, m => m.MapFrom(source => source.ClinicCancellationLetter))
                .ForMember(dest => dest.AppointmentCancellationLetterId, m => m.MapFrom(source => source.AppointmentCancellationLetter));
        }

        /// <summary>
        /// Save is offered only while the base Validate() reports the view model valid.
        /// </summary>
        private bool CanExecuteSave()
        {
            return Validate();
        }

        /// <summary>
        /// Pushes the AND of the three tab validities into DefaultCommadCanExecuteObserver; for
        /// example, general valid and scheduling invalid sends false. The handler is detached from
        /// all three tabs before the Valid() calls and reattached afterwards, so change
        /// notifications raised while validating do not re-enter it.
        /// </summary>
        protected void TabPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            GeneralConfigViewModel.PropertyChanged -= TabPropertyChanged;
            SchedulingConfigViewModel.PropertyChanged -= TabPropertyChanged;
            LettersConfigViewModel.PropertyChanged -= TabPropertyChanged;

            var valid = GeneralConfigViewModel.Valid() &&
                        SchedulingConfigViewModel.Valid() && 
                        LettersConfigViewModel.Valid();

            DefaultCommadCanExecuteObserver.OnNext(valid);

            GeneralConfigViewModel.PropertyChanged += TabPropertyChanged;
            SchedulingConfigViewModel.PropertyChanged += TabPropertyChanged;
            LettersConfigViewModel.PropertyChanged += TabPropertyChanged;
        }

        /// <summary>
        /// Subscribed in Initialize; a change to clinic providers reruns validation, and the
        /// returned value is not used here.
        /// </summary>
        public void OnClinicProvidersChangedEvent(ClinicProvidersChangedEvent args)
        {
            Validate();
        }

        /// <summary>
        /// Supplied from outside and copied into SchedulingConfigViewModel by
        /// InitializeChildViewModels, together with ClinicServiceCategoryList.
        /// </summary>
        public List<ReferenceData> DisplayIncrementsPerHourList
        {
            get;
            set;
        }

        public List<ReferenceData> ClinicServiceCategoryList
        {
            get;
            set;
        }

        /// <summary>
        /// Copied into LettersConfigViewModel.LetterTypeList by InitializeChildViewModels; its
        /// first entry becomes the initial selection.
        /// </summary>
        public List<LetterType> LetterTypes
        {
            get;
            set;
        }

        /// <summary>
        /// Each list setter below replaces the whole list and raises PropertyChanged, so bindings
        /// refresh only on reassignment and not when items are added in place.
        /// </summary>
        public List<ReferenceData> StopCodeList
        {
            get
            {
                return this.stopCodeList;
            }
            set
            {
                this.stopCodeList = value;
                this.RaisePropertyChanged(() => this.StopCodeList);
            }
        }

        public List<FacilityTreatingSpecialty> FacilityTreatingSpecialtyList
        {
            get
            {
                return this.facilityTreatingSpecialtyList;
            }
            set
            {
                this.facilityTreatingSpecialtyList = value;
                this.RaisePropertyChanged(() => this.FacilityTreatingSpecialtyList);
            }
        }

        public List<ReferenceData> Services
        {
            get
            {
                return this.services;
            }
            set
            {
                this.services = value;
                this.RaisePropertyChanged(() => this.Services);
            }
        }

        public List<MedicalCenterDivision> DivisionList
        {
            get
            {
                return this.divisionList;
            }
            set
            {
                this.divisionList = value;
                this.RaisePropertyChanged(() => this.DivisionList);
            }
        }

        public List<Institution> InstitutionList
        {
            get
            {
                return this.institutionList;
            }
            set
            {
                this.institutionList = value;
                this.RaisePropertyChanged(() => this.InstitutionList);
            }
        }

        public List<HospitalLocation> HospitalLocationList
        {
            get
            {
                return this.hospitalLocationList;
            }
            set
            {
                this.hospitalLocationList = value;
                this.RaisePropertyChanged(() => this.HospitalLocationList);
            }
        }

        public string HospitalLocationId
        {
            get
            {
                return this.hospitalLocationId;
            }
            set
            {
                this.hospitalLocationId = value;
                this.RaisePropertyChanged(() => this.HospitalLocationId);
            }
        }

        public string HospitalLocationName
        {
            get
            {
                return this.hospitalLocationName;
            }
            set
            {
                this.hospitalLocationName = value;
                this.RaisePropertyChanged(() => this.HospitalLocationName);
            }
        }

        /// <summary>
        /// Revalidates after replacement, which happens in ReloadClinicConfiguration as well as in
        /// the constructor.
        /// </summary>
        public GeneralConfigViewModel GeneralConfigViewModel
        {
            get
            {
                return this.generalConfigViewModel;
            }
            set
            {
                this.generalConfigViewModel = value;
                this.RaisePropertyChanged(() => this.GeneralConfigViewModel);
                Validate();
            }
        }

        /// <summary>
        /// Supplied by MEF and swapped for a fresh export in ReloadClinicConfiguration.
        /// </summary>
        [Import]
        public UsersConfigViewModel UsersConfigViewModel
        {
            get
            {
                return this.usersConfigViewModel;
            }
            set
            {
                this.usersConfigViewModel = value;
                this.RaisePropertyChanged(() => this.UsersConfigViewModel);
            }
        }

        /// <summary>
        /// Like GeneralConfigViewModel, replacing this instance triggers Validate().
        /// </summary>
        public SchedulingConfigViewModel SchedulingConfigViewModel
        {
            get
            {
                return this.schedulingConfigViewModel;
            }
            set
            {
                this.schedulingConfigViewModel = value;
                this.RaisePropertyChanged(() => this.SchedulingConfigViewModel);
                Validate();
            }
        }

        /// <summary>
        /// Supplied by MEF; in ReloadClinicConfiguration, event unsubscription and subscription
        /// have to bracket its replacement.
        /// </summary>
        [Import]
        public LettersConfigViewModel LettersConfigViewModel
        {
            get
            {
                return this.lettersConfigViewModel;
            }
            set
            {
                this.lettersConfigViewModel = value;
                this.RaisePropertyChanged(() => this.LettersConfigViewModel);
            }
        }

        /// <summary>
        /// Not cached: every read runs Validate() again.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return Validate();
            }
        }

        public ICommand PrincipalClinicSearchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the result list for the principal-clinic autocomplete; replacing it revalidates.
        /// </summary>
        public ObservableCollection<HospitalLocation> PrincipalClinicSearchResults
        {
            get
            {
                return this.principalClinicSearchResults;
            }
            set
            {
                this.principalClinicSearchResults = value;
                this.RaisePropertyChanged(() => this.PrincipalClinicSearchResults);
                Validate();
            }
        }

        /// <summary>
        /// Order matters here: the base initialization runs first, then the letters tab gets the
        /// same navigation context, then the id is read and the providers-changed subscription is
        /// made before any data is requested.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            this.LettersConfigViewModel.Initialize(navigationContext);

            // A missing or empty parameter puts the view into create mode (the else branch below).
            this.HospitalLocationId = navigationContext.Parameters["HospitalLocationId"];

            this.EventAggregator.Subscribe<ClinicProvidersChangedEvent>(OnClinicProvidersChangedEvent);
            
            if(!String.IsNullOrEmpty(this.HospitalLocationId))
            {
                IsBusy = true;
                this.IsEditingClinic = true;
                this.DataQueryService.GetDataItem<SchedulingResource>("ClinicResource", this.HospitalLocationId, true).Subscribe(x =>
                {
                    IsBusy = false;
                    // ID 0 means the clinic has no scheduling resource yet, so the user is asked
                    // whether to create one before the configuration can be loaded.
                    if(x.ID == 0)
                    {
                        ConfirmationRequest.Raise(new Confirmation()
                        {
                            Content = ConfirmationStrings.CreateClinicResource,
                            Title = "Clinic Configuration"
                        },
                        confirm =>
                        {
                            if(confirm.Confirmed)
                            {
                                IsBusy = true;
                                var msg = new CreateClinicResource()
                                {
                                    ClinicId = this.HospitalLocationId
                                };
                                // Only the first response is checked. On success the configuration
                                // is loaded; otherwise its ResponseCode is used as a resource key
                                // into SchedulingErrorStrings for the error text.
                                MessageService.Execute(msg).Subscribe(res =>
                                {
                                    IsBusy = false;
                                    if(res[0].ResponseType == ResponseType.Success)
                                    {
                                        LoadClinicConfiguration();

                                    }
                                    else
                                    {
                                        string key = res[0].ResponseCode;
                                        RaiseErrorNotification(ToString(), SchedulingErrorStrings.ResourceManager.GetString(key), null); 
                                    }
                                });

                            }
                            else
                            {
                                // Declining leaves the page; KeepAlive false lets the Prism region
                                // drop this view instead of keeping it for reuse.
                                KeepAlive = false;
                                GoBack();
                            }
                        });
                    }
                    else
                    {
                        LoadClinicConfiguration();
                    }
                });
            }
            else
            {
                // Create mode: nothing is loaded, editing stays off, and dirty tracking starts
                // straight away.
                this.IsEditingClinic = false;
                this.CanEditClinic = false;
                BeginDirtyTracking();    
            }
        }

        public bool CanEditClinic
        {
            get
            {
                return canEditClinic;
            }
            set
            {
                canEditClinic = value;
                RaisePropertyChanged(() => CanEditClinic);
            }
        }

        /// <summary>
        /// Called as the OnNext handler of the configuration query. It pushes the shared reference
        /// lists into the tabs and, for a non-transient config, maps the stored clinic parameters
        /// onto this view model and all four tabs.
        /// </summary>
        private void InitializeChildViewModels(SchedulingConfigurationParameters config)
        {
            SchedulingConfigViewModel.ClinicServiceCategoryList = ClinicServiceCategoryList;
            SchedulingConfigViewModel.DisplayIncrementsPerHourList = DisplayIncrementsPerHourList;
            LettersConfigViewModel.LetterTypeList = LetterTypes;
            // Both SelectedLetterType and SelectedLetter take the first letter type; both end up
            // null when LetterTypes is empty.
            LettersConfigViewModel.SelectedLetterType = LettersConfigViewModel.LetterTypeList.FirstOrDefault();
            LettersConfigViewModel.SelectedLetter = LettersConfigViewModel.LetterTypeList.FirstOrDefault();

            // Adds the clinic's institution to InstitutionList when it is absent (by
            // Contains/Equals), so a selection bound to that list can show it.
            if (config.ClinicParameters.Institution != null && !InstitutionList.Contains(config.ClinicParameters.Institution))
            {
                InstitutionList.Add(config.ClinicParameters.Institution);
            }

            // A transient config has no stored parameters, so mapping, providers, users and edit
            // rights are skipped and only the lists above are set.
            if(!config.Transient)
            {
                Mapper.Map(config.ClinicParameters, this);
                Mapper.Map(config.ClinicParameters, GeneralConfigViewModel);
                Mapper.Map(config.ClinicParameters, SchedulingConfigViewModel);
                Mapper.Map(config.ClinicParameters, LettersConfigViewModel);

                UsersConfigViewModel.ClinicProviders = new ObservableCollection<ClinicProvider>(config.ClinicParameters.Providers);
                // Edit rights come from the action catalog, evaluated against this clinic's
                // resource users.
                CanEditClinic = ActionCatalog.CanExecute("CanEditClinicAction", config.ResourceUsers);

                UsersConfigViewModel.ResourceUsers = new ObservableCollection<ResourceUserModel>(config.ResourceUsers);
            }
            // Set in both branches so the letters tab always holds a reference back to this
            // editor.
            LettersConfigViewModel.ConfigurationEditViewModel = this;
        }

        public ICommand SaveCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Reload clinic configuration data from the server after a save has occurred; done
        /// so that all of the concurrency versions will be refreshed.
        /// </summary>
        private void ReloadClinicConfiguration()
        {
            IsBusy = true;
            // Both setters call Validate(), and the new instances start with no mapped values
            // until the query below delivers them.
            this.GeneralConfigViewModel = new GeneralConfigViewModel();
            this.SchedulingConfigViewModel = new SchedulingConfigViewModel();
            this.UsersConfigViewModel = this.Container.GetExportedValue<UsersConfigViewModel>();

            //letters configuration editviewmodel must unsubscribe event before new LetterconfigViewModel instantiate, otherwise it would still subscribe to old event which cause improper handling on done event.
            this.LettersConfigViewModel.UnSubscribeEvent();

            this.LettersConfigViewModel = this.Container.GetExportedValue<LettersConfigViewModel>();

            //letters configuration editviewmodel must subscribe event after new LetterconfigViewModel instantiate, otherwise old events would never gets subscribe.
            this.LettersConfigViewModel.SubscribeEvent();
            // InitializeChildViewModels handles each delivered item. Tracking starts only in the
            // completion callback, after the values are mapped in, so the loaded data becomes the
            // clean baseline rather than counting as edits.
            DataQueryService.GetDataItem<SchedulingConfigurationParameters>("ClinicConfigurationParameters", this.HospitalLocationId, true).Subscribe(InitializeChildViewModels, () =>
                {
                    IsBusy = false;
                    this.SchedulingConfigViewModel.BeginTracking();
                    this.GeneralConfigViewModel.BeginTracking();
                    this.lettersConfigViewModel.BeginTracking();
                    BeginDirtyTracking();
                });

        }

        public ICommand CreateClinicCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new clinic from HospitalLocationName alone. It does nothing when validation
        /// fails, and on success it switches to the returned id and loads that clinic's
        /// configuration.
        /// </summary>
        private void OnCreateClinicCommand()
        {
            if(!Validate())
            {
                return;
            }

            IsBusy = true;

            var createClinicMessage = new CreateClinic()
            {
                Name = HospitalLocationName
            };

            MessageService.Execute(createClinicMessage).Subscribe(res =>
            {
                if(res[0].ResponseType == ResponseType.Success)
                {
                    HospitalLocationId = res[0].EntityId;

                    // The configuration is loaded only when the server returned an entity id.
                    if(!String.IsNullOrEmpty(HospitalLocationId))
                    {
                        LoadClinicConfiguration();
                    }
                }
                else
                {
                    string key = res[0].ResponseCode;
                    RaiseErrorNotification(ToString(), SchedulingErrorStrings.ResourceManager.GetString(key), null); 
                    IsBusy = false;
                }
            });
        }

        public bool IsEditingClinic
        {
            get
            {
                return isEditingClinic;
            }
            set
            {
                isEditingClinic = value;
                this.RaisePropertyChanged(() => this.IsEditingClinic);
            }
        }


        /// <summary>
        /// Detaches the tab change handler when leaving, so later tab changes no longer push
        /// validity into this view model.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            GeneralConfigViewModel.PropertyChanged -= TabPropertyChanged;
            SchedulingConfigViewModel.PropertyChanged -= TabPropertyChanged;
            LettersConfigViewModel.PropertyChanged -= TabPropertyChanged;
        }

        /// <summary>
        /// Asks for confirmation only when at least one tab has unsaved changes; declining the
        /// prompt keeps the user on the page, while a clean form navigates back at once.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if(GeneralConfigViewModel.Dirty() ||
               SchedulingConfigViewModel.Dirty() ||
               LettersConfigViewModel.Dirty() ||
               UsersConfigViewModel.Dirty())
            {
                ConfirmationRequest.Raise(this.ConfirmationItem, conf =>
                {
                    if(!conf.Confirmed)
                    {
                        return;
                    }
                    else
                    {
                        KeepAlive = false;
                        GoBack();
                    }
                });
            }
            else
            {
                KeepAlive = false;
                GoBack();
            }
        }

        /// <summary>
        /// Returns an item with empty strings, an empty query and an Execute that does nothing.
        /// </summary>
        protected override PendingTaskNavigationItem PendingTaskItem
        {
            get
            {
                var query = new UriQuery();

                return new PendingTaskNavigationItem
                {
                    Context = "",
                    DisplayName = "",
                    Execute = (item, result) => { },
                    NavigationView = "",
                    Query = query,
                    Subject = ""
                };
            }
        }

        /// <summary>
        /// Rebuilt for each save or default command; BuildMessages and BuildUserMessages append to
        /// it, and its order is the order sent to MessageService.
        /// </summary>
        private List<IMessage> Messages
        {
            get;
            set;
        }

        /// <summary>
        /// Also used as the title of every error notification raised here.
        /// </summary>
        public override String ToString()
        {
            return "Clinic Configuration";
        }

        /// <summary>
        /// Save-and-close. Nothing dirty, or nothing to send, simply navigates back. A successful
        /// batch publishes ClinicConfigurationChangedEvent and navigates back. A failure re-enables
        /// editing, shows the error and stays. DefaultCommandCompletedObserver is completed after
        /// either outcome of the batch.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if(IsConfigurationDirty())
            {
                if(Validate() && GeneralConfigViewModel.Valid() && SchedulingConfigViewModel.Valid())
                {
                    Messages = new List<IMessage>();

                    BuildMessages();

                    if(Messages.Count > 0)
                    {
                        // CanEditClinic is cleared through the dispatcher so the change is applied
                        // on the UI thread while the batch is in flight.
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => { CanEditClinic = false; });
                        
                        MessageService.Execute(Messages.ToArray()).Subscribe(res =>
                        {
                            if(res[0].ResponseType == ResponseType.Success)
                            {
                                EventAggregator.Publish(new ClinicConfigurationChangedEvent() { ClinicId = HospitalLocationId });
                                KeepAlive = false;
                                GoBack();
                            }
                            else
                            {
                                CanEditClinic = true;
                                string key = res[0].ResponseCode;
                                RaiseErrorNotification(ToString(), SchedulingErrorStrings.ResourceManager.GetString(key), null); 
                            }

                            DefaultCommandCompletedObserver.OnCompleted();
                        });
                    }
                    else
                    {
                        KeepAlive = false;
                        GoBack();
                    }
                }
            }
            else
            {
                KeepAlive = false;
                GoBack();
            }
        }

        /// <summary>
        /// Save-and-stay: unlike the default command, a success reloads the configuration instead
        /// of navigating away. The guard does not call Validate(), because the command's
        /// CanExecuteSave already covers that.
        /// </summary>
        protected void ExecuteSaveCommand()
        {
            if(IsConfigurationDirty() && GeneralConfigViewModel.Valid() && SchedulingConfigViewModel.Valid())
            {
                Messages = new List<IMessage>();

                BuildMessages();

                if(Messages.Count > 0)
                {
                    IsBusy = true;

                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => { CanEditClinic = false; });

                    MessageService.Execute(Messages.ToArray()).Subscribe(res =>
                    {
                        if(res[0].ResponseType == ResponseType.Success)
                        {
                            IsBusy = false;
                            // Clearing IsBusy is immediately followed by Reload setting it again
                            // until the reload completes.
                            ReloadClinicConfiguration();
                        }
                        else
                        {
                            CanEditClinic = true;
                            string key = res[0].ResponseCode;
                            RaiseErrorNotification(ToString(), SchedulingErrorStrings.ResourceManager.GetString(key), null);
                            IsBusy = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Adds messages in a fixed order: general, scheduling, users, letters. Each group is added
        /// only when its tab is dirty. The letters message is filled by hand, while the general and
        /// scheduling messages are filled through AutoMapper.
        /// </summary>
        private void BuildMessages()
        {
            if(GeneralConfigViewModel.Dirty())
            {
                var configureClinicMessage = new ConfigureGeneralClinicParameters();
                Mapper.Map(GeneralConfigViewModel, configureClinicMessage);
                configureClinicMessage.ClinicId = HospitalLocationId;
                Messages.Add(configureClinicMessage);
            }

            if(SchedulingConfigViewModel.Dirty())
            {
                var configureClinicMessage = new ChangeClinicSchedulingConfig();
                Mapper.Map(SchedulingConfigViewModel, configureClinicMessage);
                configureClinicMessage.ClinicId = HospitalLocationId;
                Messages.Add(configureClinicMessage);
            }

            if(UsersConfigViewModel.Dirty())
            {
                BuildUserMessages();
            }

            if(LettersConfigViewModel.Dirty())
            {
                var configureClinicMessage = new ChangeClinicLetters()
                {
                    AppointmentCancellationLetterId = LettersConfigViewModel.AppointmentCancellationLetterId,
                    ClinicCancellationLetterId = LettersConfigViewModel.ClinicCancellationLetterId,
                    PreAppointmentLetterId = LettersConfigViewModel.PreAppointmentLetterId,
                    NoShowLetterId = LettersConfigViewModel.NoShowLetterId,
                    ClinicId = HospitalLocationId
                };

                Messages.Add(configureClinicMessage);
            }
        }

        /// <summary>
        /// True if any of the four tabs reports changes; it gates both save paths and the cancel
        /// prompt.
        /// </summary>
        private bool IsConfigurationDirty()
        {
            return GeneralConfigViewModel.Dirty() || SchedulingConfigViewModel.Dirty() || LettersConfigViewModel.Dirty() || UsersConfigViewModel.Dirty();
        }

        /// <summary>
        /// Every current resource user is sent as an AddClinicUser, not just new ones, whereas only
        /// Transient (unsaved) providers are sent as additions. The default provider is sent
        /// whenever one is set. For example, three resource users, one removed user and one new
        /// provider give AddClinicUsers with 3 entries, RemoveClinicUsers with 1, and
        /// AddClinicProviders with 1.
        /// </summary>
        private void BuildUserMessages()
        {
            List<AddClinicUser> addClinicUsersMessages = UsersConfigViewModel.ResourceUsers.Select(user => new AddClinicUser
                {
                    UserId = user.User.Id,
                    CanModifyAppointments = user.CanModifyAppointments,
                    CanModifySchedule = user.CanModifySchedule,
                    CanOverbook = user.CanOverbook,
                    MasterOverbook = user.MasterOverbook
                }).ToList();

            if(addClinicUsersMessages.Count > 0)
            {
                var message = new AddClinicUsers
                {
                    ClinicId = HospitalLocationId,
                    ClinicUsers = addClinicUsersMessages
                };

                Messages.Add(message);
            }

            // Removed users are identified by their User.Id, which is placed in ClinicUserId.
            List<RemoveClinicUser> removeClinicUsersMessages = UsersConfigViewModel.RemovedResourceUsers.Select(user => new RemoveClinicUser
                {
                    ClinicUserId = user.User.Id
                }).ToList();

            if(removeClinicUsersMessages.Count > 0)
            {
                Messages.Add(new RemoveClinicUsers
                {
                    ClinicId = HospitalLocationId,
                    ClinicUsers = removeClinicUsersMessages
                });
            }

            List<AddClinicProvider> addClinicProviderMessages = UsersConfigViewModel.ClinicProviders.Where(clinicProvider => clinicProvider.Transient).Select(clinicProvider => new AddClinicProvider
                {
                    ProviderId = clinicProvider.Provider.Id,
                    DefaultProvider = clinicProvider.DefaultProvider
                }).ToList();

            if(addClinicProviderMessages.Count > 0)
            {
                var message = new AddClinicProviders
                {
                    ClinicId = HospitalLocationId,
                    ClinicProviders = addClinicProviderMessages
                };

                Messages.Add(message);
            }

            // Sends both the clinic-provider ID and the provider's own Id for the chosen default.
            if(UsersConfigViewModel.DefaultClinicProvider != null)
            {
                var setClinicDefaultProviderMessage = new SetDefaultClinicProvider
                {
                    ClinicId = HospitalLocationId,
                    ClinicProviderId = UsersConfigViewModel.DefaultClinicProvider.ID,
                    ProviderId = UsersConfigViewModel.DefaultClinicProvider.Provider.Id
                };

                Messages.Add(setClinicDefaultProviderMessage);
            }

            // Removed providers are identified by their clinic-provider ID, not by their provider
            // Id.
            List<RemoveClinicProvider> removeClinicProviderMessages = UsersConfigViewModel.RemovedProviders.Select(removedProvider => new RemoveClinicProvider
                {
                    ClinicProviderId = removedProvider.ID
                }).ToList();

            if(removeClinicProviderMessages.Count > 0)
            {
                Messages.Add(new RemoveClinicProviders
                {
                    ClinicId = HospitalLocationId,
                    ClinicProviders = removeClinicProviderMessages
                });
            }
        }
    }
}
