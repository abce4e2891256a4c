/*
 * Records a legal-name change for a patient. It builds a single display string from the name parts
 * in the message and resolves the proof document and the prior legal-name record. It hands these
 * to the patient's ChangeLegalName, saves, raises PatientUpdatedEvent and replies. The reply is
 * built from the patient's LegalNames list after the change, so it depends on ChangeLegalName
 * having left at least one entry there.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientLegalNameHandler : IMessageHandler<ChangePatientLegalName>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangePatientLegalNameHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangePatientLegalName message)
        {
            // changingPerson falls back to a new Person when there is no caller.
            var changingPerson = new Person();
            
            if (context.User.HasValue)
            {
                changingPerson = this.repository.GetById<Person>(context.User.Value.ToString());
            }

            //get the patient
            var targetPatient = repository.GetById<Patient>(long.Parse(message.PatientId));

            // A second lookup of the caller, made without the HasValue check above; both this and
            // changingPerson are passed to ChangeLegalName.
            var personChanging = repository.GetById<Person>(this.context.User.ToString());

            var proofProvided = string.IsNullOrEmpty(message.ProofProvidedId) ? null : repository.GetById<EligibilityModifiers>(long.Parse(message.ProofProvidedId));
            // LegalNameId is looked up as a string id, and only its ID is forwarded, or null when
            // the id is empty.
            var displayLegalName = string.IsNullOrEmpty(message.LegalNameId) ? null : repository.GetById<PatientNameChanges>(message.LegalNameId);

            //DisplayLegalName.Name – mimic Protos behavior: combine as {Last}{,}{First}{ }{MI}{ }{Suffix}, dropping missing values.
            var legalName = "";

            // Each part is added only when present, with the comma attached to the last name and a
            // single space before the middle initial and before the suffix. For example, Last,
            // First, M and S give "Last,First M S"; only a last name gives "Last,"; no last name
            // gives "First M".
            legalName += string.IsNullOrEmpty(message.LastName) ? "" : message.LastName + ",";
            legalName += string.IsNullOrEmpty(message.FirstName) ? "" : message.FirstName;
            legalName += string.IsNullOrEmpty(message.Mi) ? "" : " " + message.Mi;
            legalName += string.IsNullOrEmpty(message.SuffixId) ? "" : " " + message.SuffixId;

            targetPatient.ChangeLegalName(changingPerson, displayLegalName == null ? null : displayLegalName.ID, legalName, message.DocumentNumber,
                proofProvided, message.DateChanged, personChanging);

            this.repository.SaveChanges(targetPatient);

            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            // The first value is the Id of the final entry in LegalNames, not the incoming
            // MessageId; if LegalNames were empty, LastOrDefault would return null and reading .Id
            // would throw.
            var responseMessage = new MessageResponse(targetPatient.LegalNames.LastOrDefault().Id.ToString(),
                targetPatient.Id.ToString(), ResponseType.Success);

            this.bus.Reply(responseMessage);
        }
    }
}
