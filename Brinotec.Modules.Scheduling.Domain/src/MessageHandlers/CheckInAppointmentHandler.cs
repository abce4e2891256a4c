/*
 * Checks a patient in for an appointment at a clinic. The clinic is read without locking, the
 * caller's privilege is checked, a visit is requested from the visit service, and the
 * appointment's other info is updated and saved. The success reply goes out before the checked-in
 * event. A missing ClinicId skips all of this and replies success with a null id. An unprivileged
 * caller gets only the UserIsNotPrivileged event and no reply.
 */
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class CheckInAppointmentHandler : IMessageHandler<CheckInAppointment>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;
        readonly RequestContext context;
        readonly IAppointmentAvailability service;
        private readonly AppointmentQueryService appointmentQueryService;
        private readonly IVisitService visitService;
        private readonly ILogger logger;

        public CheckInAppointmentHandler(IDomainRepository repository, IBus bus, RequestContext context, IAppointmentAvailability service, AppointmentQueryService appointmentQueryService, IVisitService visitService, ILogger logger)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
            this.appointmentQueryService = appointmentQueryService;
            this.visitService = visitService;
            this.logger = logger;
        }

        public void Handle(CheckInAppointment message)
        {
            // An empty id gives null instead of a lookup; long.Parse throws on non-numeric ids.
            Domain.Clinic clinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetByIdWithoutLocking<Domain.Clinic>(long.Parse(message.ClinicId));
            PatientEntity patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.LoadById<PatientEntity>(long.Parse(message.PatientId));

            if (clinic != null)
            {
                // An unprivileged user gets the UserIsNotPrivileged error.
                if (!clinic.IsUserPrivileged(appointmentQueryService, context))
                {
                    DomainEvents.Raise(new UserIsNotPrivileged());
                    return;
                }

                // Both times are converted to the internal string form that CreateVisit takes.
                var correctedCheckinTime = message.CheckinTime.ConvertToInternalDateTimeString();
                var correctedEdAppTime = message.AppointmentDateTime.ConvertToInternalDateTimeString();
                string exceptionResponse;
                // CreateVisit is called whatever the clinic's CreateVisitAtCheckin setting is;
                // that setting only decides below whether a failure gets logged.
                var visitId = visitService.CreateVisit(message.PatientId, correctedCheckinTime, message.ClinicId, message.ProviderId,
                    correctedEdAppTime, message.PurposeOfVisit, message.ClinicStopCode, out exceptionResponse);
                // A visit id of 0 counts as failure, and exceptionResponse is logged at Info only
                // when the clinic expects a visit at check-in. The check-in continues either way.
                if ((clinic.ClinicParameter.CreateVisitAtCheckin) && (visitId == 0)) logger.Info(exceptionResponse);
                // The clinic finds the appointment by its date and time and the patient;
                // AppointmentId is only echoed in the reply and the event.
                clinic.ChangeAppointmentOtherInfo(appointmentQueryService, message.AppointmentDateTime, patient, message.OtherInfo);
                repository.SaveChanges(clinic);
                bus.Reply(new MessageResponse(message.MessageId, message.AppointmentId, ResponseType.Success));
                // The event is raised after both the save and the reply.
                DomainEvents.Raise<PatientAppointmentCheckedIn>(new PatientAppointmentCheckedIn
                {
                    AppointmentDateTime = message.AppointmentDateTime,
                    AppointmentId = message.AppointmentId,
                    ClinicId = message.ClinicId,
                    PatientId = message.PatientId
                });
            }
            else
            {
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
            }
        }
    }
}
