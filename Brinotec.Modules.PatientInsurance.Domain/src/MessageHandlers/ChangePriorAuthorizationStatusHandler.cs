/*
 * Handles a ChangePriorAuthorizationStatus message by updating an existing prior-authorization
 * encounter. It sets the visit and authorization dates, the count, the service category and the
 * status, then changes the encounter notes when they differ. The handler replies Done in both
 * cases: with the encounter's Id when found, with null otherwise.
 */
using System;

using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangePriorAuthorizationStatusHandler : IMessageHandler<ChangePriorAuthorizationStatus>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangePriorAuthorizationStatusHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangePriorAuthorizationStatus message)
        {
            // A blank id means no lookup. Otherwise each "-" becomes "||" before the lookup, so
            // "12-3" is read as "12||3".
            var priorauth = !string.IsNullOrWhiteSpace(message.PriorAuthorizationId) ? this.repository.GetById<PriorAuthorizationEncounter>(message.PriorAuthorizationId.Replace("-", "||")) : null;
            var authStatus = string.IsNullOrEmpty(message.AuthorizationStatusId) ? null : this.repository.GetById<AuthorizationStatus>(message.AuthorizationStatusId);

            if (priorauth != null)
            {
                priorauth.UpdatePriorAuthorization(priorauth.Id, message.AdmissionVisitDate, message.AuthorizationDate, message.NumberOfAuthorizations, message.ServiceCategory, authStatus);
                repository.SaveChanges(priorauth);
                // The notes are compared after the first save and set directly on the entity,
                // which costs a second save only when they changed.
                if (priorauth.EncounterNotes != message.EncounterNotes)
                {
                    priorauth.EncounterNotes = message.EncounterNotes;
                    repository.SaveChanges(priorauth);
                }
                bus.Reply(new MessageResponse(message.MessageId, priorauth.Id, ResponseType.Done, null));
            }
            else
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Done, null));
        }
    }
}
