/*
 * Updates one legal document on a patient. It loads the acting person and the patient, resolves
 * the optional document type and passes them to the patient's ChangeLegalDocument. It then saves,
 * raises PatientUpdatedEvent and replies with success.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientLegalDocumentHandler : IMessageHandler<ChangePatientLegalDocument>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangePatientLegalDocumentHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangePatientLegalDocument message)
        {
            //get person changing patient
            var personChanging = context.User != null ? repository.GetById<Common.Models.Person>(context.User.Value.ToString()) : null;

            //get the patient
            var targetPatient = repository.GetById<Patient>(long.Parse(message.PatientId));

            // An empty LegalDocumentId leaves legalDoc null; otherwise the id must parse as long.
            // When there is no caller, personChanging above is null rather than a new Person, so
            // ChangeLegalDocument can receive null for the acting person.
            var legalDoc = string.IsNullOrEmpty(message.LegalDocumentId) ? null : repository.GetById<EligibilityModifiers>(long.Parse(message.LegalDocumentId));

            targetPatient.ChangeLegalDocument(personChanging, message.PatientLegalDocumentId, legalDoc, message.Document, 
                message.EffectiveDate, message.DateAddedToFile, message.EndDate);

            this.repository.SaveChanges(targetPatient);

            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            // The reply returns no id, only the original MessageId and the success status.
            var responseMessage = new MessageResponse(message.MessageId, null, ResponseType.Success);

            this.bus.Reply(responseMessage);
        }
    }
}
