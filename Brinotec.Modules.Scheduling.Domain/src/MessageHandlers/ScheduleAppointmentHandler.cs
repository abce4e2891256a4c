/*
 * Books an appointment for a patient in a clinic through the visit service, after checking slot
 * capacity and any existing appointment the patient has at the same time. A cancelled existing
 * appointment is cleared first and removed from the clinic. If its cancellation reason type is
 * "P", its status is also set to the one keyed "C". An active existing appointment raises
 * PatientHasConflictingAppointments instead. The string returned by the visit service decides the
 * outcome: one containing "||" means booked, and other markers produce warnings or
 * TimeSlotIsNotValid.
 */
using System;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Infrastructure;
using Brinotec.Common.Constants;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class ScheduleAppointmentHandler : IMessageHandler<ScheduleAppointment>
    {
        private readonly IBus bus;
        private readonly IVisitService visitService;  
        private readonly AppointmentQueryService appointmentQueryService;
        private readonly IDomainRepository repository;
        private readonly RequestContext context;
        private readonly ILogger logger;

        public ScheduleAppointmentHandler(IBus bus, IVisitService visitService, IDomainRepository repository, AppointmentQueryService appointmentQueryService, RequestContext context, ILogger logger)
        {
            this.context = context;
            this.logger = logger;
            this.bus = bus;
            this.visitService = visitService;
            this.appointmentQueryService = appointmentQueryService;
            this.repository = repository;
        }

        public void Handle(ScheduleAppointment message)
        {
            // Overbook requests bypass the capacity check; otherwise a full slot raises
            // TimeSlotIsFull and replies with a null id.
            if (!message.Overbook && !appointmentQueryService.CanScheduleAppointment(message.ClinicId, message.AppointmentDateTime, message.NumberOfSlots))
            {
                DomainEvents.Raise(new TimeSlotIsFull());
                bus.Reply(new MessageResponse(message.MessageId, null));
                return;
            }

            // Looks up any appointment the patient already has at the exact requested time; a
            // non-numeric PatientId throws here.
            PatientAppointmentEntity pt = appointmentQueryService.GetPatientAppointmentEntity(long.Parse(message.PatientId), message.AppointmentDateTime);

            if(pt != null)
            {
                if(pt.IsAppointmentCancelled())
                {
                    // The clinic is loaded from the existing appointment's clinic, not from
                    // message.ClinicId; the message's id only decides whether a load happens at
                    // all.
                    Clinic clinic = string.IsNullOrEmpty(message.ClinicId)? null : repository.LoadById<Clinic>(pt.Clinic.Id);

                    PatientEntity patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<PatientEntity>(long.Parse(message.PatientId));

                    if(pt.CancellationReason.Type.Id=="P")

                    {
                        PatientAppointmentStatus status = repository.GetById<PatientAppointmentStatus>("C");
                        
                        patient.UpdateAppointmentCancellationReason(appointmentQueryService, message.AppointmentDateTime, status);

                        repository.SaveChanges(patient);
                        
                    }
                    
                    // The clinic is saved only when RemoveAppointment reports a removal.
                    if(clinic.RemoveAppointment(appointmentQueryService, patient.Id,message.AppointmentDateTime))

                            repository.SaveChanges(clinic);
                }
                else
                {
                    DomainEvents.Raise(new PatientHasConflictingAppointments());
                    bus.Reply(new MessageResponse(message.MessageId, null));
                    return;
                }
            }

            string time = message.AppointmentDateTime.ConvertToInternalDateTimeString();

            string user = context.User != null ? context.User.Value.ToString() : null;

            if (time.EndsWith("."))
                time += "24";

            string id = visitService.MakeAppointment(message.PatientId, message.ClinicId, time, message.LengthOfAppointment, message.OtherInfo, message.PurposeOfVisitId, message.NumberOfSlots, message.Overbook, user,context.Facility);
           
            // Branch order matters: "||" is checked first, then "0^", "-1" and "-2", so a result
            // containing several markers takes the first match; for example "-12" is handled as
            // "-1".
            if (!string.IsNullOrEmpty(id))
            {
                if (id.Contains("||"))
                {
                    // Logging happens only on a successful booking, recording the session, user,
                    // patient, clinic, time and returned id.
                    logger.Info("SESSION: {0} | IEN: {1} | PATIENT: {2} | CLINIC: {3} | APPOINTMENT TIME: {4} | ID: {5}",
                          context.ClientSessionId, user, message.PatientId, message.ClinicId, message.AppointmentDateTime,
                          id);
                                      
                    DomainEvents.Raise(new PatientAppointmentScheduled()
                    {
                        PatientId = message.PatientId,
                        AppointmentDateTime = message.AppointmentDateTime,
                        ClinicId = message.ClinicId,
                        Overbook = message.Overbook,
                        RemovePatientFromWaitingList = message.RemovePatientFromWaitingList,
                        AppointmentId = id
                    });
                }
                else
                    if (id.Contains("0^"))
                    {
                        // Warning replies pass null for the message id and strip every "0^" from
                        // the returned text, so "0^Slot taken" is sent as "Slot taken".
                        bus.Reply(new MessageResponse(null, null, ResponseType.Warning, id.Replace("0^", "")));
                        return;
                    }
                    else
                        if (id.Contains("-1"))
                        {
                            bus.Reply(new MessageResponse(null, null, ResponseType.Warning, CommonErrorCodes.ValidationExecption.ToString()));
                            return;
                        }
                        else
                            if (id.Contains("-2"))
                            {

                                // This branch does not return, so after raising the event it falls
                                // through to the final reply carrying the returned id.
                                DomainEvents.Raise(new TimeSlotIsNotValid());
                            }
                            else
                            {
                                bus.Reply(new MessageResponse(null, null, ResponseType.Warning, CommonErrorCodes.GeneralException.ToString()));
                                return;
                            }
                   
            }
            else
                DomainEvents.Raise(new TimeSlotIsNotValid());

             // Reached after a successful booking, after a "-2" result, or with an empty id; in
             // the empty case the reply carries that empty or null id.
             bus.Reply(new MessageResponse(message.MessageId, id));
        }

    }
}
