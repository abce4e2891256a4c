/*
 * Adds an authorization contact to a prior authorization encounter and replies with the new
 * contact's id. The handler saves the encounter first, then saves the contact entity again only
 * when contact notes were supplied.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddAuthorizationContactHandler : IMessageHandler<AddAuthorizationContact>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;

        public AddAuthorizationContactHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddAuthorizationContact message)
        {
            // Each dash in ParentId becomes "||" to form the key, so "7-1" is looked up as "7||1".
            var priorAuthorizationRequest = repository.GetById<PriorAuthorizationEncounter>(message.ParentId.Replace("-", "||"));
            var authorizationContactEntity = priorAuthorizationRequest.AddAuthorizationContact(message.ContactDate, message.ContactPerson, message.ContactEmail, message.ContactFax, message.ContactPhone);
            repository.SaveChanges(priorAuthorizationRequest);
            // Null or empty notes skip both the notes assignment and the extra save.
            if (!string.IsNullOrEmpty(message.ContactNotes))
            {
                authorizationContactEntity.ContactNotes = message.ContactNotes;
                repository.SaveChanges(authorizationContactEntity);
            }
            // The reply holds the contact entry's Id, not the encounter's.
            var response = new MessageResponse(message.MessageId, authorizationContactEntity.Id, ResponseType.Success);    
            bus.Reply(response);
        }
    }
}
