/*
 * Cancels a patient's appointment from a CancelScheduledAppointment message and replies with the
 * cancelled appointment's id. When no patient is given or nothing is cancelled, the reply carries
 * only the message id. GetCancellationStatus maps the cancellation reason's type to the status
 * passed to the patient. When a clinic is given, the current user must be privileged for it.
 * Otherwise UserIsNotPrivileged is raised and the handler returns without saving or replying.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using Messages;

    using Brinotec.Modules.Scheduling.Domain.Domain;
    using Brinotec.Modules.Scheduling.Domain.Events;
    using Brinotec.Modules.Scheduling.Domain.Services;
    using Brinotec.Modules.Scheduling.Models;

    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;

    using System;
    
    public class CancelScheduledAppointmentHandler : IMessageHandler<CancelScheduledAppointment>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly RequestContext context;

        private readonly AppointmentQueryService appointmentQueryService;
    
        public CancelScheduledAppointmentHandler(IDomainRepository repository, IBus bus, 
            RequestContext context, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(CancelScheduledAppointment message)
        {
            // Each empty id gives null instead of a lookup; PatientId and ClinicId must parse as
            // long.
            var patient = string.IsNullOrEmpty(message.PatientId) ? null : this.repository.GetById<PatientEntity>(long.Parse(message.PatientId));

            var clinic = string.IsNullOrEmpty(message.ClinicId) ? null : this.repository.LoadById<Clinic>(long.Parse(message.ClinicId));

            var cancelReason = string.IsNullOrEmpty(message.CancellationReasonId) ? null : this.repository.LoadById<Models.CancellationReasons>(message.CancellationReasonId);

            var cancelStatus = this.GetCancellationStatus(cancelReason);

            var modifyingUser = this.context.User.HasValue ? this.repository.LoadById<Common.Models.Person>(this.context.User.Value.ToString()) : null;
            
            // With no patient nothing is cancelled or saved, and control falls through to the
            // reply that carries only the message id.
            if (patient != null)
            {
                if (clinic != null)
                {
                    // An unprivileged user gets the UserIsNotPrivileged error.
                    if (!clinic.IsUserPrivileged(appointmentQueryService, this.context))
                    {
                        DomainEvents.Raise(new UserIsNotPrivileged());
                        return;
                    }
                }

                var cancelledApp = patient.CancelAppointment(this.appointmentQueryService, clinic, message.AppointmentDateTime, 
                    cancelStatus, cancelReason, message.CancellationRemarks, modifyingUser);

                // The patient is saved even when no appointment matched and null came back.
                repository.SaveChanges(patient);

                // The reply is sent before PatientAppointmentCancelled is raised, and the return
                // stops the id-only reply below from also being sent.
                if (cancelledApp != null)
                {
                    bus.Reply(new Common.Messages.MessageResponse(message.MessageId, cancelledApp.Id));
                    DomainEvents.Raise(new PatientAppointmentCancelled() { AppointmentId = cancelledApp.Id, ClinicId = message.ClinicId, AppointmentDateTime = message.AppointmentDateTime, PatientId = message.PatientId });
                    return;
                }
            }

            bus.Reply(new Common.Messages.MessageResponse(message.MessageId));
        }

        /// <summary>
        /// Maps a cancellation reason to an appointment status by the id of its type: a reason of
        /// type "P" yields the status stored under "PC", and types "C" and "B" both yield the
        /// status stored under "C". A null reason, a null type or any other type id gives null, and
        /// that null is passed to the patient as the status.
        /// </summary>
        private PatientAppointmentStatus GetCancellationStatus(CancellationReasons reason)
        {
            if (reason == null)
            {
                return null;
            }

            if (reason.Type == null)
            {
                return null;
            }

            switch (reason.Type.Id)
            {
                case "P":       // Patient Cancelled, Staff Entered
                    return repository.GetById<PatientAppointmentStatus>("PC");
                case "C":       // Clinic Cancelled
                case "B":       // Both Cancelled
                    return repository.GetById<PatientAppointmentStatus>("C");
                default:
                    return null;
            }
        }
    }
}
