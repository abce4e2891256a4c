/*
 * Sends a single no-show message for the appointment passed in and closes the popup once the
 * server answers. Initialize must run first: it takes the appointment out of the
 * ScheduleViewAppointment wrapper, sets the patient and title, and starts dirty tracking. The
 * default command builds the message from that appointment plus the typed remarks. It publishes
 * the outcome as a NoShow change and shows the mapped error text on failure.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Marks one scheduled appointment as a no-show (NoShowAppointment). Opened with the
    /// appointment as a ScheduleViewAppointment.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NoShowAppointmentViewModel : ScheduleEditViewModelBase
    {
        private string noShowRemarks;

        public NoShowAppointmentViewModel()
        {
            Validator = new NoShowAppointmentViewModelValidator();
        }

        public Appointment Appointment { get; private set; }

        public string NoShowRemarks
        {
            get { return noShowRemarks; }
            set { noShowRemarks = value; RaisePropertyChanged(() => NoShowRemarks); }
        }

        public override void Initialize(params object[] args)
        {
            // Only args[0] is read, and it must be a ScheduleViewAppointment or the cast throws.
            var appointment = (ScheduleViewAppointment)args[0];
            Appointment = appointment.AppointmentData;
            Patient = Appointment.Patient;
            // "g" formats the slot start as short date plus short time in the current culture.
            Title = "No-Show - " + Appointment.Clinic.Name + " (" + appointment.Start.ToString("g") + ")";
            BeginDirtyTracking();
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            IsBusy = true;
            var message = new NoShowAppointment
                {
                    PatientId = Appointment.Patient.ID,
                    ClinicId = Appointment.ClinicId,
                    AppointmentDateTime = Appointment.AppointmentDateTime,
                    NoShowRemarks = NoShowRemarks
                };

            // Only the first response is inspected. The change is published for success and
            // failure alike, so listeners learn the outcome either way.
            MessageService.Execute(message).Subscribe(res =>
                {
                    IsBusy = false;
                    PublishChange(Appointment, res[0].ResponseType == ResponseType.Success, AppointmentChangeAction.NoShow);
                    if (res[0].ResponseType != ResponseType.Success)
                    {
                        // The response code is the key into the error resources.
                        // ResourceManager.GetString returns null when no entry matches.
                        WorkspaceService.ShowError(ToString(), SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // BeginInvoke queues the close on the dispatcher, so it runs after this
                    // callback has finished and signalled completion.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
        }

        protected override void ExecuteCancelCommand()
        {
            // Closes without sending a message or publishing a change.
            PopupUseCaseService.CloseChildUseCase(this);
        }

        public override string ToString()
        {
            return "No-Show Appointment";
        }
    }
}
