/*
 * Reverses a check-out on request. The clinic loaded by the message's id undoes the check-out for
 * the patient and appointment time, and is then saved. A found appointment gets a reply with its
 * id and raises a PatientAppointmentUndoCheckOut event. An empty or unknown clinic id, or no
 * matching appointment, gets a reply with null.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Messages;
using System;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class UndoCheckOutAppointmentHandler : IMessageHandler<UndoCheckOutAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly AppointmentQueryService appointmentQueryService;

        public UndoCheckOutAppointmentHandler(IDomainRepository repository, IBus bus, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.bus = bus;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(UndoCheckOutAppointment message)
        {
            var clinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetById<Clinic>(long.Parse(message.ClinicId));
            if (clinic != null)
            {
                // Convert.ToInt64 throws on non-numeric text and returns 0 for a null PatientId.
                var patientId = Convert.ToInt64(message.PatientId);
                var appointment = clinic.UndoCheckOutAppointment(appointmentQueryService, patientId, message.AppointmentDateTime);
                // Saved whether or not an appointment was found.
                repository.SaveChanges(clinic);

                if (appointment != null)
                {
                    // The reply id comes from the appointment; the event's ids come from the
                    // message.
                    bus.Reply(new MessageResponse(message.MessageId, appointment.Id));
                    DomainEvents.Raise(new PatientAppointmentUndoCheckOut
                    {
                        AppointmentId = message.AppointmentId,
                        ClinicId = message.ClinicId,
                        AppointmentDateTime = message.AppointmentDateTime,
                        PatientId = message.PatientId
                    });

                    // Return prevents a second, null reply.
                    return;
                }
            }

            bus.Reply(new MessageResponse(message.MessageId, null));
        }
    }
}
