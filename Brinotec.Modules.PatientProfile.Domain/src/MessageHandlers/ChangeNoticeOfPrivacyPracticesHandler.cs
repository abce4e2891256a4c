/*
 * Records the notice of privacy practices status for a patient: whether it was received and
 * acknowledged, the received date and the reason, plus the privacy act value. Handle resolves the
 * acting user, applies the change, saves, raises PatientUpdatedEvent and replies with the patient
 * id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeNoticeOfPrivacyPracticesHandler : IMessageHandler<ChangeNoticeOfPrivacyPractices>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangeNoticeOfPrivacyPracticesHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangeNoticeOfPrivacyPractices message)
        {
            // When the request has no user, a new Person object is passed to
            // ChangeNoticeOfPrivacyPractices instead of a stored one.
            var user = new Person();
            if (context.User.HasValue)
            {
                user = repository.GetById<Person>(context.User.Value.ToString());
            }

            Patient patient = repository.GetById<Domain.Patient>(long.Parse(message.PatientId));
            // The final argument is the server's current time at handling, which is separate from
            // the ReceivedDate supplied in the message.
            patient.ChangeNoticeOfPrivacyPractices(user, message.ReceivedByPatient, message.AcknowledgementSigned, message.ReceivedDate, message.Reason, DateTime.Now);
            patient.PrivacyAct = message.PrivacyAct;
            repository.SaveChanges(patient);

               // The event is raised only after SaveChanges returns, so an exception from the save
               // skips both the event and the reply.
               DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            MessageResponse response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            bus.Reply(response);

        }
    }
}
