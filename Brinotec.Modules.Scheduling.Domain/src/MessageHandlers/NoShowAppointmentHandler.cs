/*
 * Marks a patient's appointment at a given time as a no-show, recording the current user, the
 * remarks and the status loaded under the key "N". An empty patient id skips all work and replies
 * with a null id. If a clinic is given, the user must be privileged for it; otherwise
 * UserIsNotPrivileged is raised and no reply is sent. On success the patient is saved, the reply
 * carries the appointment id, and PatientAppointmentNoShow is raised after the reply.
 */
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Domain;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class NoShowAppointmentHandler : IMessageHandler<NoShowAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly AppointmentQueryService appointmentQueryService;

        public NoShowAppointmentHandler(IDomainRepository repository, IBus bus, RequestContext context, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(NoShowAppointment message)
        {
            PatientEntity patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<PatientEntity>(long.Parse(message.PatientId));
            Clinic clinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetById<Clinic>(long.Parse(message.ClinicId));
            Person person = context.User != null ? repository.LoadById<Person>(context.User.Value.ToString()) : null;
            PatientAppointmentStatus status = repository.LoadById<PatientAppointmentStatus>("N");

            if (patient != null)
            {
               
                // An empty clinic id leaves clinic null, which skips the privilege check rather
                // than denying the request.
                if (clinic != null && !clinic.IsUserPrivileged(appointmentQueryService, context))
                {
                    DomainEvents.Raise(new UserIsNotPrivileged());
                    return;
                }
                else
                {
                    PatientAppointmentEntity pat = patient.MarkAppointmentAsNoShow(appointmentQueryService, message.AppointmentDateTime, status, person, message.NoShowRemarks);

                    // The patient is saved before the result is checked, so it is saved even when
                    // no matching appointment is found and pat is null.
                    repository.SaveChanges(patient);

                    if (pat != null)
                    {
                        bus.Reply(new MessageResponse(message.MessageId, pat.Id));

                        DomainEvents.Raise(new PatientAppointmentNoShow() { AppointmentId = pat.Id, ClinicId = message.ClinicId, AppointmentDateTime = message.AppointmentDateTime, PatientId = message.PatientId });

                        return;
                    }
                }
                
            }
            // Reached when the patient id is empty or no appointment was marked; both cases reply
            // with a null id.
            bus.Reply(new MessageResponse(message.MessageId, null));
        }
    }
}
