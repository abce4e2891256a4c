/*
 * Records when a checked-in patient left and sends one CheckoutAppointment. Initialize takes the
 * appointment from the ScheduleViewAppointment, copies its other info and picks a default
 * check-out time. Nothing has to be loaded, so it starts dirty tracking and validates at once.
 * Submitting publishes a check-out change, shows an error on failure and closes the popup.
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
    /// Checks the patient of one checked-in appointment out (CheckoutAppointment). Opened with
    /// the appointment as a ScheduleViewAppointment.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CheckOutAppointmentViewModel : ScheduleEditViewModelBase
    {
        private DateTime checkOutTime;
        private string otherInfo;

        public CheckOutAppointmentViewModel()
        {
            Validator = new CheckOutAppointmentViewModelValidator();
        }

        public Appointment Appointment { get; set; }

        /// <summary>
        /// When the patient left; on the appointment's day, after the check-in and not later
        /// than now.
        /// </summary>
        public DateTime CheckOutTime
        {
            get { return checkOutTime; }
            set { checkOutTime = value; RaisePropertyChanged(() => CheckOutTime); Validate(); }
        }

        public string OtherInfo
        {
            get { return otherInfo; }
            set { otherInfo = value; RaisePropertyChanged(() => OtherInfo); Validate(); }
        }

        public override void Initialize(params object[] args)
        {
            var appointment = (ScheduleViewAppointment)args[0];
            Appointment = appointment.AppointmentData;
            Patient = Appointment.Patient;
            Title = "Check Out - " + Appointment.Clinic.Name + " (" + appointment.Start.ToString("g") + ")";
            OtherInfo = Appointment.Other;
            // Appointments dated today default to now, and others to the scheduled end from the
            // view item. For example, with an appointment today at 09:00–09:30, now 11:00 gives
            // 11:00. An appointment from another day gives its end time.
            CheckOutTime = DateTime.Now.Date == Appointment.AppointmentDateTime.Date ? DateTime.Now : appointment.End;
            // No data is loaded here, so dirty tracking starts right after the defaults are set.
            BeginDirtyTracking();
            Validate();
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
            {
                return;
            }

            IsBusy = true;
            // ProviderId is taken from the appointment's check-in user and is null when none is
            // recorded.
            var message = new CheckoutAppointment
                {
                    AppointmentId = Appointment.ID,
                    ClinicId = Appointment.ClinicId,
                    PatientId = Appointment.Patient.ID,
                    AppointmentDateTime = Appointment.AppointmentDateTime,
                    CheckOutTime = CheckOutTime,
                    OtherInfo = OtherInfo,
                    ProviderId = Appointment.CheckInUser != null ? Appointment.CheckInUser.Id : null
                };

            // The completion handler also clears IsBusy, so the busy state ends even without a
            // result.
            MessageService.Execute(message).Subscribe(res =>
                {
                    IsBusy = false;
                    // Success is read from the first response only and is published with the
                    // CheckOut action.
                    PublishChange(Appointment, res[0].ResponseType == ResponseType.Success, AppointmentChangeAction.CheckOut);
                    if (res[0].ResponseType != ResponseType.Success)
                    {
                        WorkspaceService.ShowError(ToString(), SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // Closing is queued on the dispatcher. The completion observer is signalled
                    // right after the close is queued.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
        }

        protected override void ExecuteCancelCommand()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }

        public override string ToString()
        {
            return "Check Out Appointment";
        }
    }
}
