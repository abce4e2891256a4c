/*
 * A view model for editing a patient's migrant-worker and homeless status. Initialize loads four
 * reference lists, the patient's status history and the current division's registration parameters
 * together. It fills the editable fields from the latest history entries, then decides which
 * sections show and which title to use, and starts dirty tracking. Each editable property setter
 * raises change notification and reruns validation. Saving validates, maps the fields into a
 * change message and sends it, then on success publishes an event and resets the patient
 * workspace.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel.Composition; 
using System.Linq; 
using System.Reactive.Linq;
using System.Text; 
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands; 
using Microsoft.Practices.Prism.Regions; 
using FluentValidation; 
using AutoMapper; 
using Brinotec.Client.Infrastructure.Extensions; 
using Brinotec.Client.Infrastructure.ViewModel; 
using Brinotec.Client.Infrastructure.Events; 
using Brinotec.Client.Infrastructure; 
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators; 
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// The NonShared creation policy makes MEF build a new instance for each import, so the fields
    /// below are not shared between open editors.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MigrantEditViewModel : PatientWorkspaceEditViewModel
    {
        /// <summary>
        /// Both date limits are fixed when the object is built: MaxDateValue is today and
        /// MinDateValue is 150 years earlier.
        /// </summary>
        public MigrantEditViewModel()
        {
            this.Validator = new MigrantEditViewModelValidator();
            MaxDateValue = DateTime.Today;
            MinDateValue = DateTime.Today.AddYears(-150);
            MigrantWorkerStatusSelectionChangedCommand = new DelegateCommand<object>(OnMigrantWorkerStatusSelectionChanged);
            HomelessStatusSelectionChangedCommand = new DelegateCommand<object>(OnHomelessStatusSelectionChanged);
        }

        /// <summary>
        /// Replaced with a freshly mapped message on every save that passes validation.
        /// </summary>
        public ChangeMigrantWorkerHomelessStatus ChangeMessage { get; set; }

        /// <summary>
        /// Write-only; a non-null profile is copied into this view model by AutoMapper, and what
        /// gets copied depends on the configured mapping. A null value is ignored.
        /// </summary>
        public PatientsProfile Demographics
        {
            set
            {
                if (value != null)
                {
                    // map returned profile
                    Mapper.Map(value, this);
                }
            }
        }

        /// <summary>
        /// Set from RegParameters.DisplayHomless when loading completes; it also decides the title.
        /// </summary>
        private bool displayHomeless;
        public bool DisplayHomeless
        {
            get { return displayHomeless; }
            set
            {
                displayHomeless = value;
                RaisePropertyChanged(() => DisplayHomeless);
            }
        }

        /// <summary>
        /// Chosen in Initialize's completion handler from the two display flags.
        /// </summary>
        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        private bool displayMigrant;
        public bool DisplayMigrant
        {
            get { return displayMigrant; }
            set
            {
                displayMigrant = value;
                RaisePropertyChanged(() => DisplayMigrant);
            }
        }

        /// <summary>
        /// Holds the division's registration parameters, the sixth value in Initialize's combined
        /// stream.
        /// </summary>
        RegistrationParameters regParameters;

        public RegistrationParameters RegParameters
        {
            get { return regParameters; }
            set
            {
                regParameters = value;
                RaisePropertyChanged(() => RegParameters);
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification, so a later assignment is not pushed
        /// to bound controls.
        /// </summary>
        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

        public ICommand MigrantWorkerStatusSelectionChangedCommand { get; private set; }
        public ICommand HomelessStatusSelectionChangedCommand { get; private set; }

        /// <summary>
        /// Clears MigrantWorkerTypeId unless the status is non-blank and not exactly "N". For
        /// example, "N", null or blank clears the type and "Y" keeps it; the comparison is
        /// case-sensitive, so "n" also keeps it.
        /// </summary>
        private void OnMigrantWorkerStatusSelectionChanged(object args)
        {
            // Only allow Migrant Type drop down to be selectable when Migrant Status = "Y"
            if (!string.IsNullOrWhiteSpace(MigrantWorkerStatusId) && !MigrantWorkerStatusId.Equals("N"))
            {
                return;
            }
            MigrantWorkerTypeId = null;
        }

        /// <summary>
        /// Same rule for the homeless fields: HomelessTypeId is cleared when HomelessStatusId is
        /// blank or exactly "N".
        /// </summary>
        private void OnHomelessStatusSelectionChanged(object args)
        {
            // Only allow Homeless Type drop down to be selectable when Homeless Status = "Y"
            if (!string.IsNullOrWhiteSpace(HomelessStatusId) && !HomelessStatusId.Equals("N"))
            {
                return;
            }
            HomelessTypeId = null;
        }

        /// <summary>
        /// The four reference lists are filled from the first four values of Initialize's combined
        /// stream.
        /// </summary>
        private List<ReferenceData> homelessTypeList;
        public List<ReferenceData> HomelessTypeList
        {
            get { return homelessTypeList; }
            set
            {
                homelessTypeList = value;
                RaisePropertyChanged(() => HomelessTypeList);
            }
        }

        private List<ReferenceData> homelessStatusList;
        public List<ReferenceData> HomelessStatusList
        {
            get { return homelessStatusList; }
            set
            {
                homelessStatusList = value;
                RaisePropertyChanged(() => HomelessStatusList);
            }
        }

        private List<ReferenceData> migrantStatusList;
        public List<ReferenceData> MigrantStatusList
        {
            get { return migrantStatusList; }
            set
            {
                migrantStatusList = value;
                RaisePropertyChanged(() => MigrantStatusList);
            }
        }

        private List<ReferenceData> migrantTypeList;
        public List<ReferenceData> MigrantTypeList
        {
            get { return migrantTypeList; }
            set
            {
                migrantTypeList = value;
                RaisePropertyChanged(() => MigrantTypeList);
            }
        }

        /// <summary>
        /// Used as the default title and as the source name on error notifications.
        /// </summary>
        public override string ToString()
        {
            return "Migrant/Homeless";
        }

        /// <summary>
        /// Starts the queries and sets IsBusy; busy is cleared only in the error or completion
        /// handlers.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;
            // The status history is looked up by PatientId, and the registration parameters by the
            // current division's ID.
            var getMigrantInfo = DataQueryService.GetDataItem<MigrantHomelessStatus>("MigrantHomelessStatus", PatientId, false, 5);
            var registrationParameters =
                DataQueryService.GetDataItem<RegistrationParameters>("RegistrationParameters", AppContext.CurrentDivision.ID.ToString(), false, 480);

            // CombineLatest first emits once every one of the six sources has produced a value,
            // and again whenever any of them emits. The list order follows the argument order, and
            // the index casts below rely on it. The completion handler runs only after every
            // source completes.
            Observable.CombineLatest<object>(Ref.MigrantWorkerStatus, Ref.MigrantWorkerType, Ref.HomelessStatus,
                 Ref.HomelessType, getMigrantInfo, registrationParameters).Subscribe((xList) =>
                 {
                     MigrantStatusList = (List<ReferenceData>)xList[0];
                     MigrantTypeList = (List<ReferenceData>)xList[1];
                     HomelessStatusList = (List<ReferenceData>)xList[2];
                     HomelessTypeList = (List<ReferenceData>)xList[3];
                     var mg = (MigrantHomelessStatus)xList[4];
                     // The last history entry is treated as the current one. If there is none,
                     // only the question date is set and the status and type ids keep their
                     // previous values.
                     var mw = mg.MigrantWorker.LastOrDefault();
                     if (mw != null)
                     {
                         // An unset date (DateTime.MinValue) is replaced with today so the field
                         // starts inside the MinDateValue to MaxDateValue range. Each assignment
                         // here also runs Validate through the setter.
                         MigrantWorkerQuestionDate = mw.MigrantWorkerQuestionDate == default(DateTime)
                             ? DateTime.Today
                             : mw.MigrantWorkerQuestionDate;

                         MigrantWorkerStatusId = mw.MigrantWorkerStatus != null ? mw.MigrantWorkerStatus.Id : null;
                         MigrantWorkerTypeId = mw.MigrantWorkerType != null ? mw.MigrantWorkerType.Id : null;
                     }
                     else
                     {
                         MigrantWorkerQuestionDate = DateTime.Today;
                     }

                     var hs = mg.Homeless.LastOrDefault();
                     if (hs != null)
                     {
                         HomelessStatusQuestionDate = hs.HomelessStatusQuestionDate == default(DateTime)
                             ? DateTime.Today
                             : hs.HomelessStatusQuestionDate;

                         HomelessStatusId = hs.HomelessStatus != null ? hs.HomelessStatus.Id : null;
                         HomelessTypeId = hs.HomelessType != null ? hs.HomelessType.Id : null;
                     }
                     else
                     {
                         HomelessStatusQuestionDate = DateTime.Today;
                     }

                     // Overwritten on each emission, so the completion handler sees the value from
                     // the last one.
                     RegParameters = (RegistrationParameters)xList[5];
                 },
                 e =>
                 {
                     // On error the completion handler does not run, so dirty tracking never
                     // begins and the display flags keep their defaults.
                     IsBusy = false;
                     RaiseErrorNotification(this.ToString(), e.Message, null);
                 },
                 () =>
                 {
                     // Title mapping: both flags give "Migrant/Homeless", homeless only gives
                     // "Homeless", migrant only gives "Migrant Worker", and neither gives
                     // "Migrant/Homeless". If RegParameters is null, the flags stay false and
                     // Title is not set.
                     if (RegParameters != null)
                     {
                         DisplayHomeless = RegParameters.DisplayHomless;
                         DisplayMigrant = RegParameters.DisplayMigrantWorker;

                         //display title based on displayHomeless and displayMigrant flags
                         if (DisplayHomeless && DisplayMigrant)
                             Title = ToString();
                         else if (DisplayHomeless)
                             Title = "Homeless";
                         else if (DisplayMigrant)
                             Title = "Migrant Worker";
                         else
                             Title = ToString();
                     }
                     // Called only after all loaded values have been assigned, so those
                     // assignments are in place before tracking starts.
                     BeginDirtyTracking();
                     IsBusy = false;
                 });
        }

        /// <summary>
        /// With no edits the workspace is reset and nothing is sent.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            // A failed validation returns without signalling DefaultCommandCompletedObserver; only
            // the reply path below signals it.
            if (!Validate())
            {
                return;
            }

            // use a specialized mapping
            ChangeMessage = new ChangeMigrantWorkerHomelessStatus();
            // Copies this view model's fields into the change message according to the mapping set
            // up for that pair of types.
            Mapper.Map(this, ChangeMessage);
            MessageService.Execute(new IMessage[] { ChangeMessage })
                .Subscribe((res) =>
                {
                    // Only one message is sent, so only the first response is checked.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        // Other listeners learn about the change through this event before this
                        // workspace is torn down.
                        EventAggregator.Publish(new PatientMigrantHomelessStatusChangedEvent { PatientId = this.PatientId });                        
                        KeepAlive = false;
                        PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                    }
                    else
                    {
                        // The error text is looked up in the module's error resources, using the
                        // response code as the key.
                        RaiseErrorNotification(this.ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                    }

                    // Signalled after both success and failure replies.
                    DefaultCommandCompletedObserver.OnCompleted();
                });
        }

        /// <summary>
        /// This and the six status properties below share one pattern: store the value, notify,
        /// then run Validate, so errors refresh on every assignment, including the ones made while
        /// loading.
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

        /// <summary>
        /// The date the migrant-worker question was asked; loading defaults it to today.
        /// </summary>
        private DateTime _MigrantWorkerQuestionDate;
        public DateTime MigrantWorkerQuestionDate
        {
            get { return _MigrantWorkerQuestionDate; }
            set
            {
                _MigrantWorkerQuestionDate = value;
                RaisePropertyChanged(() => MigrantWorkerQuestionDate);
                Validate();
            }
        }

        /// <summary>
        /// Read by OnMigrantWorkerStatusSelectionChanged to decide whether the type is cleared.
        /// </summary>
        private string _MigrantWorkerStatusId;
        public string MigrantWorkerStatusId
        {
            get { return _MigrantWorkerStatusId; }
            set
            {
                _MigrantWorkerStatusId = value;
                RaisePropertyChanged(() => MigrantWorkerStatusId);
                Validate();
            }
        }

        /// <summary>
        /// Cleared to null when the migrant status is blank or "N".
        /// </summary>
        private string _MigrantWorkerTypeId;
        public string MigrantWorkerTypeId
        {
            get { return _MigrantWorkerTypeId; }
            set
            {
                _MigrantWorkerTypeId = value;
                RaisePropertyChanged(() => MigrantWorkerTypeId);
                Validate();
            }
        }

        /// <summary>
        /// The date the homeless-status question was asked; loading defaults it to today.
        /// </summary>
        private DateTime _HomelessStatusQuestionDate;
        public DateTime HomelessStatusQuestionDate
        {
            get { return _HomelessStatusQuestionDate; }
            set
            {
                _HomelessStatusQuestionDate = value;
                RaisePropertyChanged(() => HomelessStatusQuestionDate);
                Validate();
            }
        }

        /// <summary>
        /// Read by OnHomelessStatusSelectionChanged to decide whether the homeless type is cleared.
        /// </summary>
        private string _HomelessStatusId;
        public string HomelessStatusId
        {
            get { return _HomelessStatusId; }
            set
            {
                _HomelessStatusId = value;
                RaisePropertyChanged(() => HomelessStatusId);
                Validate();
            }
        }

        /// <summary>
        /// Cleared to null when the homeless status is blank or "N".
        /// </summary>
        private string _HomelessTypeId;
        public string HomelessTypeId
        {
            get { return _HomelessTypeId; }
            set
            {
                _HomelessTypeId = value;
                RaisePropertyChanged(() => HomelessTypeId);
                Validate();
            }
        }
    }
}
