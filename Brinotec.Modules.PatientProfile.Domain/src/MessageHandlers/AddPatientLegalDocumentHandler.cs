/*
 * Handles AddPatientLegalDocument by adding a legal document entry, with its effective,
 * added-to-file and end dates, to a patient. It then saves the patient and raises
 * PatientUpdatedEvent.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class AddPatientLegalDocumentHandler : IMessageHandler<AddPatientLegalDocument>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public AddPatientLegalDocumentHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(AddPatientLegalDocument message)
        {
            // Unlike the alias and tribe handlers, having no user in the context leaves the Person
            // null rather than an empty Person.
            var person = context.User != null ? repository.GetById<Person>(context.User.Value.ToString()) : null;

            var patient = repository.GetById<Domain.Patient>(long.Parse(message.PatientId));

            // The document type is an EligibilityModifiers row looked up by the parsed id; an
            // empty LegalDocumentId passes null instead.
            var legalDocument = string.IsNullOrEmpty(message.LegalDocumentId) ? null : repository.GetById<EligibilityModifiers>(long.Parse(message.LegalDocumentId));

            patient.AddLegalDocument(person, legalDocument, message.Document, message.EffectiveDate, message.DateAddedToFile, message.EndDate);

            repository.SaveChanges(patient);

            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            // The reply carries only the message id, with no entity Id, and is sent only after the
            // save and the event have succeeded.
            var reply = new MessageResponse(message.MessageId);
            bus.Reply(reply);
        }
    }
}
