/*
 * Collects a cancellation reason and optional remarks for a single appointment and sends one
 * CancelScheduledAppointment. Initialize unwraps the ScheduleViewAppointment, copies its patient
 * into the base Patient and builds the title from the clinic name and start time. It then loads
 * the cached reasons, sorted by name. When the request returns, the chosen reason decides whether
 * the change is published as cancelled by the patient or by the clinic. On failure an error
 * message is shown, and in every case the popup is then closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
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
    /// Cancels one scheduled appointment with a reason (CancelScheduledAppointment). Opened with
    /// the appointment as a ScheduleViewAppointment.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CancelAppointmentViewModel : ScheduleEditViewModelBase
    {
        private string cancellationReasonId;
        private string cancellationRemarks;
        private List<CancellationReasons> cancellationReasons;

        public CancelAppointmentViewModel()
        {
            Validator = new CancelAppointmentViewModelValidator();
        }

        public Appointment Appointment { get; private set; }

        public string CancellationReasonId
        {
            get { return cancellationReasonId; }
            set { cancellationReasonId = value; RaisePropertyChanged(() => CancellationReasonId); Validate(); }
        }

        public string CancellationRemarks
        {
            get { return cancellationRemarks; }
            // Here both the reason and the remarks revalidate on change.
            set { cancellationRemarks = value; RaisePropertyChanged(() => CancellationRemarks); Validate(); }
        }

        /// <summary>
        /// The active cancellation reasons (GET CancellationReasons).
        /// </summary>
        public List<CancellationReasons> CancellationReasons
        {
            get { return cancellationReasons; }
            set { cancellationReasons = value; RaisePropertyChanged(() => CancellationReasons); }
        }

        public override void Initialize(params object[] args)
        {
            // args[0] must be a ScheduleViewAppointment. Its Start, in the short "g" format, goes
            // only into the title; the data that is sent comes from AppointmentData.
            var appointment = (ScheduleViewAppointment)args[0];
            Appointment = appointment.AppointmentData;
            Patient = Appointment.Patient;
            Title = "Cancel Appointment - " + Appointment.Clinic.Name + " (" + appointment.Start.ToString("g") + ")";

            IsBusy = true;
            // Dirty tracking and the first validation wait for the completion callback, after the
            // reasons list has been assigned.
            DataQueryService.GetCachedDataItems<CancellationReasons>("CancellationReasons").Subscribe(
                list => CancellationReasons = list.OrderBy(x => x.Name).ToList(),
                () =>
                    {
                        IsBusy = false;
                        BeginDirtyTracking();
                        Validate();
                    });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
            {
                return;
            }

            IsBusy = true;
            // The appointment is identified by patient, clinic and date-time; no appointment ID is
            // sent.
            var message = new CancelScheduledAppointment
                {
                    PatientId = Appointment.Patient.ID,
                    ClinicId = Appointment.ClinicId,
                    AppointmentDateTime = Appointment.AppointmentDateTime,
                    CancellationReasonId = CancellationReasonId,
                    CancellationRemarks = CancellationRemarks
                };

            // The completion handler clears IsBusy as well, so the busy state ends even without a
            // result.
            MessageService.Execute(message).Subscribe(res =>
                {
                    IsBusy = false;
                    // The selected reason is found again in the loaded list by ID. For example, a
                    // reason whose Type.Id is "P" gives CancelledByPatient. Any other Id, a
                    // missing Type or an unmatched ID falls back to CancelledByClinic.
                    var reason = CancellationReasons.FirstOrDefault(x => x.ID == CancellationReasonId);
                    var action = reason != null && reason.Type != null && reason.Type.Id == "P"
                                     ? AppointmentChangeAction.CancelledByPatient
                                     : AppointmentChangeAction.CancelledByClinic;
                    // Success is judged from the first response. PublishChange receives that flag
                    // together with the chosen action.
                    PublishChange(Appointment, res[0].ResponseType == ResponseType.Success, action);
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
            return "Cancel Appointment";
        }
    }
}
