/*
 * Handles EditAppointment by asking the clinic to change the length of the appointment at the
 * given time for the given patient. When the clinic returns a changed appointment, the clinic is
 * saved, the reply carries that appointment's id, and PatientAppointmentEdited is raised. In every
 * other case the reply is still Success but with a null id.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Events;


namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class EditAppointmentHandler : IMessageHandler<EditAppointment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IAppointmentQueryService appointmentQueryService;

        /// <summary>
        /// The constructor asks for the concrete AppointmentQueryService but stores it through the
        /// interface.
        /// </summary>
        public EditAppointmentHandler(IDomainRepository repository, IBus bus, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.bus = bus;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(EditAppointment message)
        {
            // An empty PatientId passes a null patient to ChangeLengthOfAppointment. long.Parse
            // throws on non-numeric ids.
            var thePatient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<PatientEntity>(long.Parse(message.PatientId));
            var theClinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetById<Clinic>(long.Parse(message.ClinicId));
            if (theClinic != null)
            {
                var lengthChanged =theClinic.ChangeLengthOfAppointment(appointmentQueryService, message.AppointmentDateTime, thePatient, message.LengthOfAppointment);
                if (lengthChanged != null)
                {
                    repository.SaveChanges(theClinic);
                    // The reply is sent before the event is raised.
                    bus.Reply(new MessageResponse(message.MessageId, lengthChanged.Id, Common.Messages.ResponseType.Success));
                    DomainEvents.Raise<PatientAppointmentEdited>(new PatientAppointmentEdited()
                    {
                        AppointmentId = message.AppointmentId,
                        ClinicId = message.ClinicId,
                        AppointmentDateTime = message.AppointmentDateTime,
                        PatientId = message.PatientId
                    });
                    // Returning here keeps the null-id reply below from being sent as a second
                    // reply.
                    return;
                }
            }

            // Reached when ClinicId is empty or ChangeLengthOfAppointment returns null.
            bus.Reply(new MessageResponse(message.MessageId,null, Common.Messages.ResponseType.Success));
        } 
    }
}
