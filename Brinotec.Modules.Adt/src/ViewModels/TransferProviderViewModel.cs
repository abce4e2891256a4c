/*
 * Changes the provider for an inpatient admission from a popup. After the base initialization,
 * dirty tracking begins so that the default command can tell whether anything was edited. The
 * default command validates, does nothing if the form is unchanged, and otherwise copies this view
 * model's properties into a TransferProvider message through AutoMapper and sends it. On an Ok
 * response it publishes an InpatientStatusChanged event built from the current patient and
 * admission. On any other response it shows an error text looked up by response code, and in both
 * cases it closes the popup. Each property setter raises change notification and revalidates.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Validators;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Services;
using AutoMapper;
using Brinotec.Common.Models;


namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TransferProviderViewModel : AdtInpatientEditViewModelBase
    {
        private string _MessageId;
        private DateTime _TransferDateTime;
        private string _AdmissionId;
        private string _AttendingPhysicianId;
        private string _Diagnosis;
        private string _TreatingSpecialtyId;

        public TransferProviderViewModel()
        {
            Title = "Provider Change";
            Validator = new TransferProviderViewModelValidator();
            // Selections from the provider picker arrive as a Person and are handled by
            // OnProviderSelectedItemCommand.
            ProviderSelectedItemCommand = new DelegateCommand<Person>(OnProviderSelectedItemCommand);
        }

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            // Tracking starts only after base.Initialize, so IsDirty in the default command
            // reflects edits made from the state the base initialization leaves.
            BeginDirtyTracking();
        }

        /// <summary>
        /// Perform validation and call MessageService to send the Transfer Provider message.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
            {
                return;
            }

            // An unchanged form returns here without sending, closing the popup or signalling
            // DefaultCommandCompletedObserver.
            if (!IsDirty)
                return;

            // IsBusy is cleared only by the completion callback passed to Subscribe, not in the
            // response handler.
            IsBusy = true;

            // take the properties from this view model and push them into the
            // message that will be sent to the dispatcher
            var message = new TransferProvider();
            // AutoMapper copies onto the existing message instance, which needs a configured map
            // from TransferProviderViewModel to TransferProvider.
            Mapper.Map(this, message);

            MessageService.Execute(message).Subscribe(resp =>
                {
                    if (resp[0].ResponseType == ResponseType.Ok)
                    {
                        //send the status changed event
                        InpatientStatusChanged statusChangedEvent = new InpatientStatusChanged();
                        // The event identifies the patient, admission, and current ward and bed,
                        // and is flagged as inpatient.
                        statusChangedEvent.PatientId = Patient.ID;
                        // The status event uses the admission's current ward and bed; a missing
                        // one is sent as 0.
                        statusChangedEvent.WardLocationId = InpatientAdmission.CurrentWardLocation != null ? InpatientAdmission.CurrentWardLocation.ID : 0;
                        statusChangedEvent.RoomBedId = InpatientAdmission.CurrentRoomBed != null ? InpatientAdmission.CurrentRoomBed.ID : 0;
                        statusChangedEvent.AdmissionId = this.InpatientAdmission.ID;
                        statusChangedEvent.IsInpatient = true;
                        EventAggregator.Publish(statusChangedEvent);
                    }
                    else
                    {
                        //error case
                        string resourceKey = resp[0].ResponseCode;
                        // Unlike the bed reactivation popup, the response code is resolved to text
                        // through AdtErrorStrings; a key not found in the resources yields null.
                        WorkspaceService.ShowError(ToString(), AdtErrorStrings.ResourceManager.GetString(resourceKey));
                    }

                    //Close popup From It's Own UI Thread
                    Deployment.Current.Dispatcher.BeginInvoke(
                        delegate
                        {
                            PopupUseCaseService.CloseChildUseCase(this);
                        }
                    );

                    // Signalled after either outcome, once the close has been queued on the
                    // dispatcher.
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
        }

        public override string ToString()
        {
            return "Provider Change";
        }

        #region ICommands
        public System.Windows.Input.ICommand ProviderSelectedItemCommand { get; set; }
        #endregion ICommands

        /// <summary>
        /// Only a selection whose Id is null clears AttendingPhysician; a person with an Id leaves
        /// it as it is here.
        /// </summary>
        public void OnProviderSelectedItemCommand(Person item)
        {
            if (item.Id == null)
            {
                AttendingPhysician = null;
            }
        }

        #region Properties
        /// <summary>
        /// Every setter below follows the same pattern of storing the value, raising
        /// PropertyChanged and revalidating, so each edit refreshes the validation state.
        /// </summary>
        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                this.Validate();
            }
        }

        public DateTime TransferDateTime
        {
            get { return _TransferDateTime; }
            set
            {
                _TransferDateTime = value;
                RaisePropertyChanged(() => TransferDateTime);
                this.Validate();
            }
        }

        public string AdmissionId
        {
            get { return _AdmissionId; }
            set
            {
                _AdmissionId = value;
                RaisePropertyChanged(() => AdmissionId);
                this.Validate();
            }
        }

        public string AttendingPhysicianId
        {
            get { return _AttendingPhysicianId; }
            set
            {
                _AttendingPhysicianId = value;
                RaisePropertyChanged(() => AttendingPhysicianId);
                this.Validate();
            }
        }

        public string Diagnosis
        {
            get { return _Diagnosis; }
            set
            {
                _Diagnosis = value;
                RaisePropertyChanged(() => Diagnosis);
                this.Validate();
            }
        }

        public string TreatingSpecialtyId
        {
            get { return _TreatingSpecialtyId; }
            set
            {
                _TreatingSpecialtyId = value;
                RaisePropertyChanged(() => TreatingSpecialtyId);
                this.Validate();
            }
        }
        #endregion
    }
}
