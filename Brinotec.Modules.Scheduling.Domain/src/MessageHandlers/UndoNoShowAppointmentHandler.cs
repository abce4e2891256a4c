/*
 * Reverses a no-show mark through the patient aggregate rather than the clinic. The patient is
 * loaded by the parsed id, undoes the no-show at the appointment time, and is saved. A found
 * appointment is answered with its id and raises PatientAppointmentUndoNoShow; a missing patient
 * or no match gets a null reply.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Messages;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class UndoNoShowAppointmentHandler : IMessageHandler<UndoNoShowAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly AppointmentQueryService appointmentQueryService;

        public UndoNoShowAppointmentHandler(IDomainRepository repository, IBus bus, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.bus = bus;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(UndoNoShowAppointment message)
        {
            // An empty PatientId skips the lookup; non-numeric text makes long.Parse throw.
            var patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<PatientEntity>(long.Parse(message.PatientId));
            if (patient != null)
            {
                var appointment = patient.UndoMarkAppointmentAsNoShow(appointmentQueryService, message.AppointmentDateTime);
                // Saved even when nothing was undone.
                repository.SaveChanges(patient);

                if (appointment != null)
                {
                    bus.Reply(new MessageResponse(message.MessageId, appointment.Id));
                    // The event takes the appointment's own id, while ClinicId is copied from the
                    // message, which is never used to load anything here.
                    DomainEvents.Raise(new PatientAppointmentUndoNoShow
                    {
                        AppointmentId = appointment.Id,
                        ClinicId = message.ClinicId,
                        AppointmentDateTime = message.AppointmentDateTime,
                        PatientId = message.PatientId
                    });

                    // Return avoids also sending the null reply below.
                    return;
                }
            }

            bus.Reply(new MessageResponse(message.MessageId, null));
        }
    }
}
