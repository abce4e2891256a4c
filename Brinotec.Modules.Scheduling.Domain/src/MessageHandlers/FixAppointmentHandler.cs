/*
 * Handles FixAppointment by cancelling the patient's appointment at the given time, clearing the
 * clinic's appointments for that patient and time, and booking again through the visit service.
 * Patient and clinic ids must parse as longs, or the handler returns without any reply. The string
 * returned by MakeAppointment decides the outcome. It is tested in order for "||", "0^", "-1" and
 * "-2". Some branches reply Failure and return, and the others fall through to a Success reply
 * carrying that string.
 */
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Messages;
using System;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class FixAppointmentHandler : IMessageHandler<FixAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly AppointmentQueryService appointmentQueryService;
        private readonly IVisitService visitService;
        private readonly RequestContext context;
        private readonly ILogger logger;


        public FixAppointmentHandler(IDomainRepository repository, RequestContext context, IBus bus, AppointmentQueryService appointmentQueryService, IVisitService visitService, ILogger logger)
        {
            this.repository = repository;
            this.logger = logger;
            this.bus = bus;
            this.context = context;
            this.appointmentQueryService = appointmentQueryService;
            this.visitService = visitService;
        }

        public void Handle(FixAppointment message)
        {
            long pid;
            if (!long.TryParse(message.PatientId, out pid))
            {
                // An unparsable id ends the handler silently; no reply is sent.
                return;
            }
            
            long cid;
            if (!long.TryParse(message.ClinicId, out cid))
            {
                return;
            }

            var oldPatient = repository.LoadById<PatientEntity>(pid);
            var theClinic = repository.LoadById<Clinic>(cid);

            // The status with key "C" is loaded once and passed to the cancellation below.
            var wasCancelled = repository.LoadById<Models.PatientAppointmentStatus>("C");

            // A length of 0 falls back to the clinic's configured length; for example, 0 with a
            // configured 15 gives 15. Value throws if that configured length is null.
            var lengthOfAppointment = message.LengthOfAppointment == 0
                                      ? theClinic.ClinicConfiguration.AppointmentLength.Value
                                      : message.LengthOfAppointment;


           
            // The patient's appointment is cancelled and saved before the clinic slots are cleared
            // and before the new booking; a failed booking replies an error, and the command service
            // then rolls the whole batch back.
            oldPatient.CancelPatientAppointmentForFixAppointment(appointmentQueryService, theClinic, message.AppointmentDateTime, wasCancelled);
            repository.SaveChanges(oldPatient);

            // The clinic is saved only when RemoveAllAppointments reports true.
            if (theClinic.RemoveAllAppointments(appointmentQueryService, oldPatient.Id, message.AppointmentDateTime))
            {
                repository.SaveChanges(theClinic);
            }
            var dateTime = message.AppointmentDateTime.ConvertToInternalDateTimeString();
            // A non-empty ScheduledBy wins. Otherwise the current user's id text is used, or null
            // when there is no user.
            var user = string.IsNullOrEmpty(message.ScheduledBy) ? context.User.HasValue ? context.User.Value.ToString() : null : message.ScheduledBy;

            // In the same call in MigratePatientAppointmentHandler, the positions of 0 and true
            // hold NumberOfSlots and Overbook.
            var aid = visitService.MakeAppointment(message.PatientId, message.ClinicId, dateTime, lengthOfAppointment, message.OtherInfo, message.PurposeOfVisitId, 0, true, user, context.Facility);

            if (!string.IsNullOrEmpty(aid))
            {
                // The checks are substring matches taken in order. "5||-1" takes this branch, and
                // "-12" matches "-1" before the "-2" check is reached.
                if (aid.Contains("||"))
                {
                    DomainEvents.Raise<PatientAppointmentEdited>(new PatientAppointmentEdited()
                    {
                        AppointmentId = aid,
                        ClinicId = message.ClinicId,
                        AppointmentDateTime = message.AppointmentDateTime,
                        PatientId = message.PatientId
                    });
                }
                else if (aid.Contains("0^"))
                {
                    // The failure code is the result with every "0^" removed; for example, "0^X"
                    // gives "X".
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, aid.Replace("0^", "")));
                    return;
                }
                else if (aid.Contains("-1"))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.ConcurancyLockConflict.ToString()));
                    return;
                }
                else if (aid.Contains("-2"))
                {
                    // This case raises TimeSlotIsNotValid and then still reaches the Success reply
                    // with the result.
                    DomainEvents.Raise<TimeSlotIsNotValid>(new TimeSlotIsNotValid());
                }
                else
                {
                    // Any other non-empty result is reported as database-not-available.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.DatabaseNotAvailableError.ToString()));

                    return;
                }
            }
            else
            {
                // A null or empty result raises the event and also ends in the Success reply,
                // carrying that empty value.
                DomainEvents.Raise<TimeSlotIsNotValid>(new TimeSlotIsNotValid());
            }

            bus.Reply(new MessageResponse(message.MessageId, aid, Common.Messages.ResponseType.Success));
        }


    }
}
