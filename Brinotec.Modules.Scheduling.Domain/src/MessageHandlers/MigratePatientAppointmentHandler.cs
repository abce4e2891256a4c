/*
 * Handles MigratePatientAppointment by moving a patient's appointment to NewClinicId. Unless
 * overbooking, it first checks capacity in the new clinic. It then removes the slot from the old
 * clinic, cancels the patient's appointment with a status taken from the cancellation reason, and
 * books again through the visit service. The old clinic is saved and a booking attempted only when
 * both removal and cancellation succeed. GetCancellationStatus turns the reason's type into a
 * status.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class MigratePatientAppointmentHandler : IMessageHandler<MigratePatientAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly RequestContext context;
        private readonly IBus bus;
        private readonly AppointmentQueryService queryService;
        private readonly IVisitService visitService;
        
        public MigratePatientAppointmentHandler(IDomainRepository repository, RequestContext context,IBus bus, IVisitService visitService, AppointmentQueryService queryService)
        {
            this.repository = repository;
            this.context = context;
            this.bus = bus;
            this.queryService = queryService;
            this.visitService = visitService;
        }


        public void Handle(MigratePatientAppointment message)
        {
            // With Overbook set, the capacity check is skipped entirely. Otherwise the check runs
            // before anything is loaded or changed.
            if (!message.Overbook && !queryService.CanScheduleAppointment(message.NewClinicId, message.AppointmentDateTime, message.NumberOfSlots))
            {
                DomainEvents.Raise(new TimeSlotIsFull());

                // A full time slot still replies Success, with a null id.
                bus.Reply(new MessageResponse(message.MessageId, null, Common.Messages.ResponseType.Success));
                return;
            }

            var theClinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetById<Clinic>(long.Parse(message.ClinicId));
            var thePatient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<PatientEntity>(long.Parse(message.PatientId));

            // Without a current user, thePerson is null and is passed as null to the cancellation.
            var thePerson = context.User.HasValue ? repository.LoadById<Person>(context.User.Value.ToString()) : null;
            // An empty CancellationReasonId falls back to the reason with key "8".
            var reason = string.IsNullOrEmpty(message.CancellationReasonId) ? repository.GetById<CancellationReasons>("8") : repository.GetById<CancellationReasons>(message.CancellationReasonId);
            // The status may be null, and it is passed along unchecked.
            var retVal = GetCancellationStatus(reason);
          

            // An empty ClinicId or PatientId leaves these values null, and this line then throws
            // NullReferenceException. The removal runs even if the cancellation that follows
            // fails.
            var removed = theClinic.RemoveAppointment(queryService, thePatient.Id, message.AppointmentDateTime);


            var patientAppointment = thePatient.CancelAppointment(queryService, theClinic, message.AppointmentDateTime, retVal, reason, null, thePerson);


            // Only theClinic goes to SaveChanges in this handler; thePatient is not passed to any
            // SaveChanges call here.
            if (removed && patientAppointment != null)
            {
                repository.SaveChanges(theClinic);
                var dateTime = message.AppointmentDateTime.ConvertToInternalDateTimeString();
                var user = context.User.HasValue ? context.User.Value.ToString() : null;

                // Unlike the capacity check, this call also passes the message's Overbook flag.
                var aid = visitService.MakeAppointment(message.PatientId, message.NewClinicId, dateTime, message.LengthOfAppointment, message.OtherInfo, message.PurposeOfVisitId, message.NumberOfSlots, message.Overbook, user,context.Facility);

                // The reply below carries the new appointment's id; none is sent when removal or
                // cancellation failed.
                if (!string.IsNullOrEmpty(aid))
                {
                    // The event carries both ClinicId (as OldClinicId) and NewClinicId, and it is
                    // marked as migrated.
                    DomainEvents.Raise<PatientAppointmentScheduled>(new PatientAppointmentScheduled()
                    {
                        PatientId = message.PatientId,
                        AppointmentDateTime = message.AppointmentDateTime,
                        ClinicId = message.NewClinicId,
                        Overbook = message.Overbook,
                        RemovePatientFromWaitingList = message.RemovePatientFromWaitingList,
                        AppointmentId = aid,
                        WasAppointmentMigrated = true,
                        OldClinicId = message.ClinicId
                    });
                }

                // Success is sent even when aid is empty; in that case no event is raised.
                bus.Reply(new MessageResponse(message.MessageId, aid, Common.Messages.ResponseType.Success));
            }
        }

        /// <summary>
        /// Reason type "P" maps to status "PC", and "C" or "B" map to "C". Any other type, or a
        /// null reason or type, maps to null.
        /// </summary>
        private Models.PatientAppointmentStatus GetCancellationStatus(CancellationReasons reason)
        {
            if (reason == null) return null;
            if (reason.Type == null) return null;
            switch (reason.Type.Id)
            {
                case "P":
                    return repository.GetById<PatientAppointmentStatus>("PC");
                case "C":
                case "B":
                    return repository.GetById<PatientAppointmentStatus>("C");
                default:
                    return null;
            }
        }
    }
}
