/*
 * Collects the details for adding a patient to a clinic's waiting list and sends them as one
 * AddPatientToWaitingList message. Initialize loads the reason and priority reference data
 * together and starts dirty tracking only after both streams complete. Choosing a clinic sets
 * ClinicId and ResourceId, loads that clinic's providers and re-checks the selected patient
 * against the clinic. Selecting a patient first checks that the record is active in the current
 * division. The default command validates, asks for confirmation when IsPatientOnWaitingList is
 * set, then maps this view model onto the message, sends it and closes the popup whether the send
 * succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddToWaitingListViewModel : ScheduleEditViewModelBase
    {
        private List<ReferenceData> priorityList;

        private List<ReferenceData> reasonList;

        private IDisposable subscription;

        /// <summary>
        /// -1 means no clinic is chosen, and the SelectedClinic setter skips clinic loading for
        /// that value.
        /// </summary>
        private int selectedClinic = - 1;

        private ObservableCollection<PatientSearch> patientSearchResults;

        private PatientSearch selectedPatient;

        private bool isPatientOnWaitingList;

        private List<ClinicProvider> providerList;

        public InteractionRequest<Confirmation> YesNoRequest { get; set; }

        /// <summary>
        /// Sets up the commands, the validator, the search delay, a RecallDate of the current time
        /// and the Yes/No dialog request before Initialize runs.
        /// </summary>
        public AddToWaitingListViewModel()
        {
            PatientSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnPatientSearch);
            PatientSearchResults = new ObservableCollection<PatientSearch>();
            Validator = new AddToWaitingListViewModelValidator();
            MinPopulateDelay = 500;
            RecallDate = DateTime.Now;
            PatientSelectedCommand = new DelegateCommand<PatientSearch>(ExecutePatientSelectedCommand);
            YesNoRequest = new InteractionRequest<Confirmation>();
        }

        public override void Initialize(params object[] args)
        {
            IsBusy = true;

            SetDefaultFocus = false;

            // CombineLatest emits only after both streams have produced a value, and again on each
            // later change; xlist[0] is the reason list and xlist[1] the priority list, matching
            // the argument order. The completion callback runs once both streams complete, so the
            // default PriorityId is set before dirty tracking begins.
            Observable.CombineLatest<object>(Ref.WaitingListReason, Ref.WaitingListPriority).Subscribe(xlist =>
            {
                var rlist = xlist[0] as List<ReferenceData>;
                if (rlist != null)
                {
                    // Only reasons whose Code is "A" are offered; if the first item is not a
                    // List<ReferenceData>, ReasonList keeps its earlier value.
                    ReasonList = rlist.Where(data => data.Code == "A").ToList();
                }

                PriorityList = xlist[1] as List<ReferenceData>;

                // Runs on every emission, so a later change in either stream resets the priority
                // the user picked.
                PriorityId = "2";
            }, () =>
            {
                BeginDirtyTracking();
                IsBusy = false;
                SetDefaultFocus = true;
            });
        }

        private List<Common.Messages.IMessage> Messages { get; set; }

        #region Public Properties

        public List<ReferenceData> PriorityList
        {
            get { return priorityList; }
            // Stores a new list sorted by ascending Id rather than the list passed in.
            set { priorityList = value.OrderBy(x => x.Id).ToList(); RaisePropertyChanged(() => PriorityList); }
        }

        public List<ReferenceData> ReasonList
        {
            get { return reasonList; }
            set { reasonList = value; RaisePropertyChanged(() => ReasonList); }
        }

        public ICommand PatientSearchCommand { get; set; }

        public ICommand PatientSelectedCommand { get; set; }
        #endregion Public Properties

        #region Helper methods

        /// <summary>
        /// Ignores null; otherwise it blocks patients who are inactive in the current division and
        /// checks the others against the current clinic's waiting list.
        /// </summary>
        private void ExecutePatientSelectedCommand(PatientSearch item)
        {
            if (item == null)
            {
                return;
            }

            // The division ID is passed as a string because RecordIsActive takes a string.
            if (!item.RecordIsActive(AppContext.CurrentDivision.ID.ToString()))
            {
                var confirm = new Confirmation
                    {
                        Content = "The selected patient is not registered at the division you are currently logged into.",
                        Title = "Patient does not have HRN"
                    };

                // Once the user dismisses the message, the selection is cleared, and the setter
                // re-runs Validate.
                ConfirmationRequest.Raise(confirm, c =>
                    {
                        SelectedPatient = null;
                    });

                return;
            }

            // OnClinicSelectionChanged repeats this check when the clinic changes, so the patient
            // is checked against the clinic whichever of the two is chosen first.
            PatientsOnWaitingList(item.ID, ClinicId);
        }

        public ObservableCollection<PatientSearch> PatientSearchResults
        {
            get { return patientSearchResults; }
            set 
            { 
                patientSearchResults = value;
                RaisePropertyChanged(() => PatientSearchResults);
            }
        }

        public PatientSearch SelectedPatient
        {
            get { return selectedPatient; }
            set
            {
                selectedPatient = value;
                RaisePropertyChanged(() => SelectedPatient);
                // Validate runs on every assignment, including the null set when a selection is
                // rejected.
                Validate();
            }
        }

        public bool IsPatientOnWaitingList
        {
            get { return isPatientOnWaitingList; }
            set
            {
                isPatientOnWaitingList = value;
                RaisePropertyChanged(() => IsPatientOnWaitingList);
            }
        }

        public int SelectedClinic
        {
            get { return selectedClinic; }
            set
            {
                selectedClinic = value;
                RaisePropertyChanged(() => SelectedClinic);
                // Any value other than -1 indexes State.Resources, so it must be a valid index;
                // for example, 0 loads the first resource.
                if (value != -1)
                {
                    OnClinicSelectionChanged(State.Resources[value]);
                }
            }
        }

        private void OnClinicSelectionChanged(SchedulingResourceAccess clinic)
        {
            IsBusy = true;

            // ResourceId takes the same location ID as ClinicId, and its setter also revalidates.
            ClinicId = clinic.Resource.HospitalLocation.ID;
            ResourceId = ClinicId;

            // SetClinicParameters is passed as a callback and is also called directly when
            // GetParameters returns parameters at once, so both paths set ProviderList the same
            // way.
            var parameters = ParameterService.GetParameters(ClinicId, SetClinicParameters);

            if (parameters != null)
            {
                SetClinicParameters(parameters);
            }

            if (SelectedPatient != null)
            {
                PatientsOnWaitingList(SelectedPatient.ID, ClinicId);
            }
            
            // The busy flag is cleared here even if the parameters arrive later through the
            // callback.
            IsBusy = false;
        }

        private void SetClinicParameters(SchedulingResourceParameters p)
        {
            if (p != null)
            {
                ProviderList = p.ClinicParameters.Providers;

                // Clears the busy flag for the callback path; a null parameter set leaves the flag
                // and ProviderList unchanged.
                if (IsBusy)
                {
                    IsBusy = false;
                }
            }
        }

        public string ClinicId { get; set; }

        public List<ClinicProvider> ProviderList
        {
            get { return providerList; }
            set
            {
                providerList = value;
                RaisePropertyChanged(() => ProviderList);
            }
        }

        #endregion Helper Methods

        #region Command Handlers

        /// <summary>
        /// Closes the popup without sending anything.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }

        /// <summary>
        /// Does nothing when validation fails. Otherwise a duplicate entry needs a Yes: Yes sends
        /// the message and No closes the popup without adding the patient.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
                return;

            // check for patients on list
            if (IsPatientOnWaitingList)
            {
                var conf = new Confirmation
                    {
                        Content =
                            "The patient is already on the waiting list for this clinic, would you like to add them again?",
                        Title = "Patient is already on the waiting list"
                    };

                // The dialog is raised through the UI dispatcher, and the user's answer is handled
                // in the callback, not on this call path.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        YesNoRequest.Raise(conf, c =>
                            {
                                if (c.Confirmed)
                                {
                                    ExecuteMessage();
                                }
                                else
                                {
                                    ExecuteCancelCommand();
                                }
                            });
                    });
            }
            else
            {
                ExecuteMessage();
            }
        }

        /// <summary>
        /// Sets the busy flag, builds the message from this view model, sends it and handles the
        /// single response.
        /// </summary>
        private void ExecuteMessage()
        {
            IsBusy = true;

            var message = new AddPatientToWaitingList();

            // auto-map new VM to message
            Mapper.Map(this, message);

            // only send the Id
            if (SelectedPatient != null)
            {
                message.PatientId = SelectedPatient.ID;
            }

            // Holds only this message, so the response at index 0 belongs to it.
            Messages = new List<Common.Messages.IMessage> { message };

            MessageService.Execute(Messages.ToArray()).Subscribe(res =>
            {
                IsBusy = false;

                // Only the first response is checked, which matches the single message sent.
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // Publish that a patient was added so the data objects can refresh
                    EventAggregator.Publish(new WaitingListItemAddedEvent { ClinicId = ClinicId });

                    Deployment.Current.Dispatcher.BeginInvoke(
                            () => { PopupUseCaseService.CloseChildUseCase(this); });
                }
                else
                {
                    // The message failed so display a friendly message to the user
                    var responseCode = res[0].ResponseCode;
                    // The response code is the lookup key in SchedulingErrorStrings, and ToString
                    // supplies the error's caption.
                    WorkspaceService.ShowError(ToString(),
                                               SchedulingErrorStrings.ResourceManager.GetString(responseCode));

                    // The popup closes after a failure as well, so the user starts again from the
                    // waiting list.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                }

                // Signals completion after each response is handled, whether it succeeded or
                // failed; the completion callback below clears the busy flag again.
                DefaultCommandCompletedObserver.OnCompleted();
            }, () => { IsBusy = false; });
        }

        #endregion Command Handlers

        #region Equals, GetHashCode, ToString

        /// <summary>
        /// Serves as the caption for errors shown by ExecuteMessage.
        /// </summary>
        public override string ToString()
        {
            return "Add To Waiting List";
        }

        #endregion Equals, GetHashCode, ToString

        #region Fields

        /// <summary>
        /// Backing fields for the message properties below, each set only through its property.
        /// </summary>
        private string _MessageId;
        private string _ResourceId;
        private string _PriorityId;
        private DateTime? _RecallDate;
        private string _ProviderId;
        private string _ReasonAddedToListId;
        private string _Comments;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Each of these setters raises change notification and then revalidates, so the validator
        /// sees every edit, including those made by Initialize and clinic selection.
        /// </summary>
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

        public string ResourceId
        {
            get { return _ResourceId; }
            set
            {
                _ResourceId = value;
                RaisePropertyChanged(() => ResourceId);
                Validate();
            }
        }

        public string PriorityId
        {
            get { return _PriorityId; }
            set
            {
                _PriorityId = value;
                RaisePropertyChanged(() => PriorityId);
                Validate();
            }
        }

        public DateTime? RecallDate
        {
            get { return _RecallDate; }
            set
            {
                _RecallDate = value;
                RaisePropertyChanged(() => RecallDate);
                Validate();
            }
        }

        public string ProviderId
        {
            get { return _ProviderId; }
            set
            {
                _ProviderId = value;
                RaisePropertyChanged(() => ProviderId);
                Validate();
            }
        }

        public string ReasonAddedToListId
        {
            get { return _ReasonAddedToListId; }
            set
            {
                _ReasonAddedToListId = value;
                RaisePropertyChanged(() => ReasonAddedToListId);
                Validate();
            }
        }

        public string Comments
        {
            get { return _Comments; }
            set
            {
                _Comments = value;
                RaisePropertyChanged(() => Comments);
                Validate();
            }
        }

        #endregion Properties
    }
}
