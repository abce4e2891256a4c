/*
 * Restores a cancelled appointment by removing the cancelled entry from the clinic and booking it
 * again through the visit service as an overbook with zero slots. When the cancellation type is
 * "P", the patient's appointment status is first updated to the one keyed "C" and saved. Success
 * raises PatientAppointmentUndoCancel with the new id; no bus reply is sent on any path.
 */
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class UndoCancelAppointmentHandler : IMessageHandler<UndoCancelAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly AppointmentQueryService appointmentQueryService;
        private readonly RequestContext context;
        private readonly IVisitService visitService;

        public UndoCancelAppointmentHandler(IDomainRepository repository, RequestContext context, IBus bus, AppointmentQueryService appointmentQueryService, IVisitService visitService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.appointmentQueryService = appointmentQueryService;
            this.visitService = visitService;

        }

        public void Handle(UndoCancelAppointment message)
        {

            Clinic clinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetById<Clinic>(long.Parse(message.ClinicId));
            
            PatientEntity pt = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<PatientEntity>(long.Parse(message.PatientId));

            // The status change is saved on the patient before the clinic removal, so it stays
            // saved even if RemoveAppointment returns false.
            if (message.CancellationType == "P")
            {
                PatientAppointmentStatus status = repository.LoadById<PatientAppointmentStatus>("C");

                pt.UpdateAppointmentCancellationReason(appointmentQueryService, message.AppointmentDateTime, status);

                repository.SaveChanges(pt);
            }

           // Rebooking happens only when the clinic actually removed the appointment; otherwise
           // the handler ends without booking.
           if(clinic.RemoveAppointment(appointmentQueryService, pt.Id, message.AppointmentDateTime))
           {
                repository.SaveChanges(clinic);

                string time = message.AppointmentDateTime.ConvertToInternalDateTimeString();

                string user = context.User != null ? context.User.Value.ToString() : null;

                // A positive requested length wins; zero or a negative value falls back to the
                // clinic's configured length, so 0 with a configured 30 books a length of 30.
                int length = message.LengthOfAppointment > 0 ? message.LengthOfAppointment : clinic.ClinicConfiguration.AppointmentLength.Value;

                // Unlike ScheduleAppointmentHandler, there is no capacity check and no inspection
                // of the returned string beyond it being non-empty; any non-empty result raises
                // the event.
                string id = visitService.MakeAppointment(message.PatientId, message.ClinicId, time, length, message.OtherInfo, message.PurposeOfVisitId, 0, true, user, context.Facility);

                if (!string.IsNullOrEmpty(id))
                {

                        DomainEvents.Raise(new PatientAppointmentUndoCancel()
                        {
                            AppointmentId = id,
                            ClinicId = message.ClinicId,
                            AppointmentDateTime = message.AppointmentDateTime,
                            PatientId = message.PatientId
                        });
                    }
           }

            
        }
    }
}
