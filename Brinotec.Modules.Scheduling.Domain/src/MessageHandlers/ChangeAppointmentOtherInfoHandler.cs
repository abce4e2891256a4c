/*
 * Changes the other-info text of a patient's appointment at a clinic from a
 * ChangeAppointmentOtherInfo message. Without a clinic, or when the clinic returns no appointment,
 * only a reply with the message id is sent. On success the reply carries the updated appointment's
 * id, and PatientAppointmentEdited is raised after it.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;
    using Messages;

    using Brinotec.Modules.Scheduling.Domain.Domain;
    using Brinotec.Modules.Scheduling.Domain.Events;
    using Brinotec.Modules.Scheduling.Domain.Services;

    public class ChangeAppointmentOtherInfoHandler : IMessageHandler<ChangeAppointmentOtherInfo>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly IAppointmentQueryService appointmentQueryService;

        public ChangeAppointmentOtherInfoHandler(IDomainRepository repository, IBus bus, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.bus = bus;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(ChangeAppointmentOtherInfo message)
        {
            // Empty ids give null; a null patient is still passed to the clinic, while a null
            // clinic skips the change entirely.
            var clinic = string.IsNullOrEmpty(message.ClinicId) ? null : this.repository.GetById<Clinic>(long.Parse(message.ClinicId));

            var patient = string.IsNullOrEmpty(message.PatientId) ? null : this.repository.GetById<PatientEntity>(long.Parse(message.PatientId));
       
            if (clinic != null)
            {
                var updatedApp = clinic.ChangeAppointmentOtherInfo(this.appointmentQueryService, message.AppointmentDateTime, patient, message.OtherInfo);
                // The clinic is saved whether or not an appointment was updated.
                repository.SaveChanges(clinic);

                if (updatedApp != null)
                {
                    bus.Reply(new Common.Messages.MessageResponse(message.MessageId, updatedApp.Id));
                    // The event's appointment id, clinic id, date and patient id are all taken
                    // from the message.
                    DomainEvents.Raise(new PatientAppointmentEdited() { AppointmentId = message.AppointmentId, ClinicId = message.ClinicId, AppointmentDateTime = message.AppointmentDateTime, PatientId = message.PatientId });
                    return;
                }
            }

            bus.Reply(new Common.Messages.MessageResponse(message.MessageId));
        }
    }
}
