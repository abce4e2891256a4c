/*
 * Reverses a check-in on request. The clinic is loaded by id, the visit for the check-in is
 * deleted through the visit service, and the clinic aggregate undoes the check-in before the
 * clinic is saved. If an appointment comes back, the caller gets its id and a
 * PatientAppointmentUndoCheckIn event is raised. Otherwise, including when the clinic id is empty
 * or unknown, the reply carries null, so each message gets exactly one reply.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Infrastructure;
using System;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class UndoCheckInAppointmentHandler : IMessageHandler<UndoCheckInAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly AppointmentQueryService appointmentQueryService;
        private readonly IVisitService visitService;
        private readonly ILogger logger;

        public UndoCheckInAppointmentHandler(IDomainRepository repository, IBus bus, AppointmentQueryService appointmentQueryService, IVisitService visitService, ILogger logger)
        {
            this.repository = repository;
            this.bus = bus;
            this.appointmentQueryService = appointmentQueryService;
            this.visitService = visitService;
            this.logger = logger;
        }

        public void Handle(UndoCheckInAppointment message)
        {
            var clinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetById<Clinic>(long.Parse(message.ClinicId));
            if (clinic != null)
            {
                // CheckInDateTime must be set, because .Value on an empty nullable throws
                // InvalidOperationException. The check-in and appointment times become the start
                // and end strings passed to the visit service.
                string startDateTime = message.CheckInDateTime.Value.ConvertToInternalDateTimeString();
                string endDateTime = message.AppointmentDateTime.ConvertToInternalDateTimeString();

                string modifiedBy;
                var visitId = visitService.DeleteVisit(message.PatientId, startDateTime, message.AppointmentId, message.ClinicId, endDateTime, out modifiedBy);
                if (clinic.ClinicParameter.CreateVisitAtCheckin)
                {

                }

                var patientId = Convert.ToInt64(message.PatientId);
                // PatientId must be numeric text: Convert.ToInt64 throws on other text and returns
                // 0 for null.
                var appointment = clinic.UndoCheckInAppointment(appointmentQueryService, patientId, message.AppointmentDateTime);
                // The clinic is saved even when no appointment was reverted.
                repository.SaveChanges(clinic);

                if (appointment != null)
                {
                    // The reply carries the reverted appointment's id, while the event copies its
                    // ids from the request.
                    bus.Reply(new MessageResponse(message.MessageId, appointment.Id));
                    DomainEvents.Raise(new PatientAppointmentUndoCheckIn
                    {
                        AppointmentId = message.AppointmentId,
                        ClinicId = message.ClinicId,
                        AppointmentDateTime = message.AppointmentDateTime,
                        PatientId = message.PatientId
                    });

                    // Returning here keeps the null reply below from being sent as a second reply.
                    return;
                }
            }

            bus.Reply(new MessageResponse(message.MessageId, null));
        }
    }
}
