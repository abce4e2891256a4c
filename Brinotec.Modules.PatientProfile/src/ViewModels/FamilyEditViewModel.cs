/*
 * Edits a patient's family details, such as parents' names, birthplaces and contacts, three
 * employers, and household size and income, and saves them as one change message. Initialize loads
 * the state and income-period lookups, the patient profile and the registration parameters
 * together. It fills this view model through the Demographics setter and then starts dirty
 * tracking. Most field setters raise change notification and rerun validation, and the three
 * employer setters also keep their matching ID strings in step. The default command either closes
 * the workspace when nothing changed, or validates, maps this view model into a
 * ChangePatientFamilyDetail message, sends it, and closes on success.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Reactive.Linq;
    using System.Text;
    using System.Windows.Input;

    using AutoMapper;

    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientProfile.Messages;
    using Brinotec.Modules.PatientProfile.Models;
    using Brinotec.Modules.PatientProfile.Resources;
    using Brinotec.Modules.PatientProfile.Validators;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;
    using Telerik.Windows.Controls.ScheduleView;
    using Microsoft.Practices.Prism.ViewModel;

    #endregion

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed partial class FamilyEditViewModel : PatientWorkspaceEditViewModel
    {
        #region "PROPERTIES"

        //Collection Properties
        private ObservableCollection<Employer> fatherEmployerSearchResults;
        /// <summary>
        /// Backing store for MotherEmployerSearchResults; the constructor replaces it with an empty
        /// collection.
        /// </summary>
        private ObservableCollection<Employer> motheEemployerSearchResults;
        /// <summary>
        /// Backing store for SpouseEmployerSearchResults; the constructor replaces it with an empty
        /// collection.
        /// </summary>
        private ObservableCollection<Employer> spouseEemployerSearchResults;
        /// <summary>
        /// Message instance used to perform change operations
        /// </summary>
        public ChangePatientFamilyDetail ChangeMessage { get; set; }

        /// <summary>
        /// Sets the demographics and triggers a mapping of the patient into the demographics
        /// </summary>
        /// <value>
        /// The demographics.
        /// </value>
        public PatientsProfile Demographics
        {
            // The property is write-only: it is used to load a profile into the editable fields,
            // never to read one back.
            set
            {
                // A missing profile or a profile without Family data leaves every field as it was,
                // rather than clearing it.
                if (value == null || value.Family == null)
                {
                    // The employer objects and NumberInHouseHold below are also skipped on this
                    // path.
                    return;
                }

                // Perform the mapping using automapper
                Mapper.Map(value.Family, this);
                // Initialize the employers that are used for the autocomplete boxes.
                FatherEmployer = value.Family.FathersEmployer;
                // Each employer setter also writes its matching ID string, such as
                // MothersEmployerId, so the ID values follow the employer objects assigned here.
                MotherEmployer = value.Family.MothersEmployer;
                SpouseEmployer = value.Family.SpousesEmployer;
                // The profile names this NumberInHousehold with a lowercase h, while this class
                // uses NumberInHouseHold, so the value is copied by hand here.
                NumberInHouseHold = value.Family.NumberInHousehold;
            }
        }
        #endregion
        /// <summary>
        /// Nothing here loads data; Initialize must run before the fields hold a patient's values.
        /// </summary>
        public FamilyEditViewModel()
        {
            // Create the custom validator
            this.Validator = new FamilyEditViewModelValidator();

            // Each person gets the same pair of commands: a search command that receives the
            // autocomplete arguments and a selection command that receives the chosen Employer,
            // plus an empty results list for the box to bind to.
            this.FatherEmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(this.OnFatherEmployerSearch);
            this.FatherEmployerSelectedCommand = new DelegateCommand<Employer>(this.ExecuteFatherEmployerSelectedCommand);
            this.FatherEmployerSearchResults = new ObservableCollection<Employer>();

            this.MotherEmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(this.OnMotherEmployerSearch);
            this.MotherEmployerSelectedCommand = new DelegateCommand<Employer>(this.ExecuteMotherEmployerSelectedCommand);
            this.MotherEmployerSearchResults = new ObservableCollection<Employer>();

            this.SpouseEmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(this.OnSpouseEmployerSearch);
            this.SpouseEmployerSelectedCommand = new DelegateCommand<Employer>(this.ExecuteSpouseEmployerSelectedCommand);
            this.SpouseEmployerSearchResults = new ObservableCollection<Employer>();
            // Going through the setter rather than the field means this raises a change
            // notification and runs Validate at construction. That is why the Validator is
            // assigned first.
            NumberInHouseHold = null;
        }

        /// <summary>
        /// Gets the father employer search command.
        /// </summary>
        /// <value>
        /// The father employer search command.
        /// </value>
        public ICommand FatherEmployerSearchCommand { get; private set; }
        /// <summary>
        /// Bound to ExecuteFatherEmployerSelectedCommand, which receives the chosen Employer.
        /// </summary>
        public ICommand FatherEmployerSelectedCommand { get; private set; }
        /// <summary>
        /// Gets the mother employer search command.
        /// </summary>
        /// <value>
        /// The mother employer search command.
        /// </value>
        public ICommand MotherEmployerSearchCommand { get; private set; }
        /// <summary>
        /// Bound to ExecuteMotherEmployerSelectedCommand, which receives the chosen Employer.
        /// </summary>
        public ICommand MotherEmployerSelectedCommand { get; private set; }
        /// <summary>
        /// Gets the spouse employer search command.
        /// </summary>
        /// <value>
        /// The spouse employer search command.
        /// </value>
        public ICommand SpouseEmployerSearchCommand { get; private set; }
        /// <summary>
        /// Bound to ExecuteSpouseEmployerSelectedCommand, which receives the chosen Employer.
        /// </summary>
        public ICommand SpouseEmployerSelectedCommand { get; private set; }

        /// <summary>
        /// Executes when [father employer selected].
        /// </summary>
        /// <param name="emplyer">The selected item.</param>
        public void ExecuteFatherEmployerSelectedCommand(Employer emplyer)
        {
            // Reads emplyer.ID straight away, so the command must be given a non-null Employer.
            if (emplyer.ID != 0)
            {
            }
            else
            {
            }
        }
        /// <summary>
        /// Executes when [mother employer selected].
        /// </summary>
        /// <param name="emplyer">The selected item.</param>
        public void ExecuteMotherEmployerSelectedCommand(Employer emplyer)
        {
            // Reads emplyer.ID straight away, so the command must be given a non-null Employer.
            if (emplyer.ID != 0)
            {
            }
            else
            {
            }

            
        }
        /// <summary>
        /// Executes when [spouse employer selected].
        /// </summary>
        /// <param name="emplyer">The selected item.</param>
        public void ExecuteSpouseEmployerSelectedCommand(Employer emplyer)
        {
            // Reads emplyer.ID straight away, so the command must be given a non-null Employer.
            if (emplyer.ID != 0)
            {
            }
            else
            {
            }
        }
        /// <summary>
        /// Gets or sets the father employer search results.
        /// </summary>
        /// <value>
        /// The father employer search results.
        /// </value>
        public ObservableCollection<Employer> FatherEmployerSearchResults
        {
            get { return fatherEmployerSearchResults; }
            set
            {
                fatherEmployerSearchResults = value;
                // Replacing the whole collection needs this notification so bound controls pick up
                // the new instance. Changes inside the collection are reported by
                // ObservableCollection itself.
                RaisePropertyChanged(() => FatherEmployerSearchResults);
            }
        }
        /// <summary>
        /// Unlike the edited fields, the search-result setters do not call Validate.
        /// </summary>
        public ObservableCollection<Employer> MotherEmployerSearchResults
        {
            get { return motheEemployerSearchResults; }
            set
            {
                motheEemployerSearchResults = value;
                RaisePropertyChanged(() => MotherEmployerSearchResults);
            }
        }
        public ObservableCollection<Employer> SpouseEmployerSearchResults
        {
            get { return spouseEemployerSearchResults; }
            set
            {
                spouseEemployerSearchResults = value;
                RaisePropertyChanged(() => SpouseEmployerSearchResults);
            }
        }
        /// <summary>
        /// Gets or sets the state list.
        /// </summary>
        /// <value>
        /// The state list.
        /// </value>
        private List<ReferenceData> stateList;
        /// <summary>
        /// Filled in Initialize from the state reference data.
        /// </summary>
        public List<ReferenceData> StateList
        {
            get
            {
                return this.stateList;
            }

            set
            {
                this.stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }
        private List<ReferenceData> householdIncomePeriodList;
        /// <summary>
        /// Filled in Initialize from the household income period reference data.
        /// </summary>
        public List<ReferenceData> HouseholdIncomePeriodList
        {
            get
            {
                return this.householdIncomePeriodList;
            }

            set
            {
                this.householdIncomePeriodList = value;
                RaisePropertyChanged(() => HouseholdIncomePeriodList);
            }
        }

        /// <summary>
        /// Also used as the title of the error notification raised when a save fails.
        /// </summary>
        public override string ToString()
        {
            return "Family";
        }

        /// <summary>
        /// Initialize the view model
        /// </summary>
        /// <param name="navigationContext">RegionNavigationContext object</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The base call runs first, so PatientId and the services used below are expected to
            // be available by the time the queries are built.
            base.Initialize(navigationContext);
            // IsBusy stays true until the combined load below first delivers all four values.
            this.IsBusy = true;

            // Get the patient profile and the registration parameters
            var profile = this.DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", this.PatientId, false, 5);

            // Registration parameters are looked up by the current division's ID rather than by
            // the patient.
            var registrationParameters = this.DataQueryService.GetDataItem<RegistrationParameters>("RegistrationParameters", AppContext.CurrentDivision.ID.ToString(), false, 480);

            // CombineLatest emits only after all four sources have each produced a value. It then
            // emits again whenever any one of them produces another, so this callback can rerun
            // and remap the profile.
            Observable.CombineLatest<object>(
                    this.Ref.State,
                    this.Ref.HouseholdIncomePeriod,
                   profile,registrationParameters).Subscribe(
                       xlist =>
                       {
                           // The indexes follow the order the sources are listed in: 0 is states,
                           // 1 is income periods, 2 is the profile and 3 is the registration
                           // parameters. An "as" cast gives null if a source yields some other
                           // type.
                           this.StateList = xlist[0] as List<ReferenceData>;
                           this.HouseholdIncomePeriodList = xlist[1] as List<ReferenceData>;

                           // A null profile is ignored by the Demographics setter, so the fields
                           // keep their earlier values.
                           this.Demographics = xlist[2] as PatientsProfile;
                           var regParams = xlist[3] as RegistrationParameters;
                           if (regParams != null)
                           {
                               // When no registration parameters arrive, DisplayHouseHold keeps
                               // its current value, which starts as false.
                               this.DisplayHouseHold = regParams.DisplayHouseholdNumberAndIncome;
                           }
                           // Called only after every loaded value has been assigned, so the
                           // loading assignments above all happen before tracking starts.
                           this.BeginDirtyTracking();

                           this.IsBusy = false;
                       });
        }

        /// <summary>
        /// Execute the default view model command
        /// </summary>
        /// <param name="obj">Command parameter</param>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits, the workspace is reset without validating or sending anything.
            if (!this.IsDirty)
            {
                this.KeepAlive = false;
                this.PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                return;
            }


            // A failed validation returns without sending anything, so the user stays on the form.
            if (!this.Validate())
            {
                return;
            }

            // A new message is built on each save and mapped from this view model's current
            // property values.
            this.ChangeMessage = new ChangePatientFamilyDetail();
            Mapper.Map(this, this.ChangeMessage);

            // Only the first response in the result is inspected.
            this.MessageService.Execute(this.ChangeMessage).Subscribe(
                res =>
                {
                    // Success tells other listeners that the Family part of this patient's profile
                    // changed, then closes the workspace.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(new PatientProfileChangedEvent(this.PatientId, ProfileData.Family));
                        this.KeepAlive = false;
                        this.PatientWorkspaceService.ResetPatientWorkspace(this.PatientId);
                    }
                    else
                    {
                        // The response code is used as a resource key to look up the message text,
                        // and ToString supplies "Family" as the title.
                        this.RaiseErrorNotification(this.ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                    }
                    // Signals completion on both the success and the error path of the send.
                    this.DefaultCommandCompletedObserver.OnCompleted();
                });
        }
        /// <summary>
        /// The setters from here to the end follow one pattern: store the value, raise the change
        /// notification, then run Validate. So every edit, including each field set during loading,
        /// re-validates the whole form.
        /// </summary>
        private string _MessageId;
        public string MessageId
        {
            get { return this._MessageId; }
            set
            {
                this._MessageId = value;
                this.RaisePropertyChanged(() => MessageId);
                // Validate runs after the notification, so bindings already see the new value when
                // validation results change.
                this.Validate();
            }
        }

        private string _FathersName;
        public string FathersName
        {
            get { return this._FathersName; }
            set
            {
                this._FathersName = value;
                this.RaisePropertyChanged(()=> FathersName);
                this.Validate();
            }
        }

        private string _FathersBirthCity;
        public string FathersBirthCity
        {
            get { return this._FathersBirthCity; }
            set
            {
                this._FathersBirthCity = value;
                this.RaisePropertyChanged(() => FathersBirthCity);
                this.Validate();
            }
        }

        private string _FathersBirthStateId;
        public string FathersBirthStateId
        {
            get { return this._FathersBirthStateId; }
            set
            {
                this._FathersBirthStateId = value;
                this.RaisePropertyChanged(() => FathersBirthStateId);
                this.Validate();
            }
        }

        private string _FathersEmployerId;
        public string FathersEmployerId
        {
            get { return this._FathersEmployerId; }
            set
            {
                this._FathersEmployerId = value;
                this.RaisePropertyChanged(() => FathersEmployerId);
                this.Validate();
            }
        }

        private string _MothersMaidenName;
        public string MothersMaidenName
        {
            get { return this._MothersMaidenName; }
            set
            {
                this._MothersMaidenName = value;
                this.RaisePropertyChanged(() => MothersMaidenName);
                this.Validate();
            }
        }

        private string _MothersBirthCity;
        public string MothersBirthCity
        {
            get { return this._MothersBirthCity; }
            set
            {
                this._MothersBirthCity = value;
                this.RaisePropertyChanged(() => MothersBirthCity);
                this.Validate();
            }
        }

        private string _MothersBirthStateId;
        public string MothersBirthStateId
        {
            get { return this._MothersBirthStateId; }
            set
            {
                this._MothersBirthStateId = value;
                this.RaisePropertyChanged(() => MothersBirthStateId);
                this.Validate();
            }
        }


        private string _FathersEmailAddress;
        public string FathersEmailAddress
        {
            get { return this._FathersEmailAddress; }
            set
            {
                this._FathersEmailAddress = value;
                this.RaisePropertyChanged(() => FathersEmailAddress);
                this.Validate();
            }
        }
        private string _MothersEmailAddress;
        public string MothersEmailAddress
        {
            get { return this._MothersEmailAddress; }
            set
            {
                this._MothersEmailAddress = value;
                this.RaisePropertyChanged(() => MothersEmailAddress);
                this.Validate();
            }
        }
        private string _FathersPhone;
        public string FathersPhone
        {
            get { return this._FathersPhone; }
            set
            {
                this._FathersPhone = value;
                this.RaisePropertyChanged(() => FathersPhone);
                this.Validate();
            }
        }
        private string _MothersPhone;
        public string MothersPhone
        {
            get { return this._MothersPhone; }
            set
            {
                this._MothersPhone = value;
                this.RaisePropertyChanged(() => MothersPhone);
                this.Validate();
            }
        }
        private string _FathersCellPhone;
        public string FathersCellPhone
        {
            get { return this._FathersCellPhone; }
            set
            {
                this._FathersCellPhone = value;
                this.RaisePropertyChanged(() => FathersCellPhone);
                this.Validate();
            }
        }
        private string _MothersCellPhone;
        public string MothersCellPhone
        {
            get { return this._MothersCellPhone; }
            set
            {
                this._MothersCellPhone = value;
                this.RaisePropertyChanged(() => MothersCellPhone);
                this.Validate();
            }
        }
        private string _MothersEmployerId;
        public string MothersEmployerId
        {
            get { return this._MothersEmployerId; }
            set
            {
                this._MothersEmployerId = value;
                this.RaisePropertyChanged(() => MothersEmployerId);
                this.Validate();
            }
        }
        private string _SpousesEmployerId;
        public string SpousesEmployerId
        {
            get { return this._SpousesEmployerId; }
            set
            {
                this._SpousesEmployerId = value;
                this.RaisePropertyChanged(() => SpousesEmployerId);
                this.Validate();
            }
        }

        private Employer fatherEmployer;
        private Employer motherEmployer;
        private Employer spouseEmployer;

        private int? _NumberInHouseHold;
        /// <summary>
        /// Nullable, so an empty household count stays null rather than becoming 0. The constructor
        /// sets it to null explicitly.
        /// </summary>
        public int? NumberInHouseHold
        {
            get { return this._NumberInHouseHold; }
            set
            {
                this._NumberInHouseHold = value;
                this.RaisePropertyChanged(() => NumberInHouseHold);
                this.Validate();
            }
        }
        private double? _TotalHouseholdIncome;
        /// <summary>
        /// Nullable; null means no income was entered.
        /// </summary>
        public double? TotalHouseholdIncome
        {
            get { return this._TotalHouseholdIncome; }
            set
            {
                this._TotalHouseholdIncome = value;
                this.RaisePropertyChanged(() => TotalHouseholdIncome);
                this.Validate();
            }
        }
        private string _HouseholdIncomePeriodId;
        public string HouseholdIncomePeriodId
        {
            get { return this._HouseholdIncomePeriodId; }
            set
            {
                this._HouseholdIncomePeriodId = value;
                this.RaisePropertyChanged(() => HouseholdIncomePeriodId);
                this.Validate();
            }
        }
        private bool displayHouseHold;
        /// <summary>
        /// This is a display switch set from the registration parameters. It does not call
        /// Validate.
        /// </summary>
        public bool DisplayHouseHold
        {
            get
            {
                return this.displayHouseHold;
            }

            set
            {
                this.displayHouseHold = value;
                this.RaisePropertyChanged(() => this.DisplayHouseHold);
            }
        }

        /// <summary>
        /// The selected employer object for the father's autocomplete box. Setting it also rewrites
        /// FathersEmployerId.
        /// </summary>
        public Employer FatherEmployer
        {
            get { return this.fatherEmployer; }
            set
            {
                this.fatherEmployer = value;

                // The getter reads the field assigned just above, so this uses the new value. For
                // example, an employer with ID 42 gives "42", and null clears the ID.
                this.FathersEmployerId = value == null ? null : this.FatherEmployer.ID.ToString();
                this.RaisePropertyChanged(() => FatherEmployer);
                // The FathersEmployerId setter has already validated once, so a single assignment
                // here runs Validate twice.
                this.Validate();

            }
        }

        public Employer MotherEmployer
        {
            get { return this.motherEmployer; }
            set
            {
                this.motherEmployer = value;

                // Same rule as the father: the ID string follows the object, and it is null when
                // the object is null.
                this.MothersEmployerId = value == null ? null : this.MotherEmployer.ID.ToString();
                this.RaisePropertyChanged(() => MotherEmployer);
                this.Validate();

            }
        }
        public Employer SpouseEmployer
        {
            get { return this.spouseEmployer; }
            set
            {
                this.spouseEmployer = value;

                // Same rule for the spouse: a non-null employer's numeric ID becomes the string in
                // SpousesEmployerId.
                this.SpousesEmployerId = value == null ? null : this.SpouseEmployer.ID.ToString();
                this.RaisePropertyChanged(() => SpouseEmployer);
                this.Validate();

            }
        }
    }
}
