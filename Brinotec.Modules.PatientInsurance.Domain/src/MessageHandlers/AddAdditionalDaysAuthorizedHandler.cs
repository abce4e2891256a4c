/*
 * Records an additional-days authorization on a prior authorization encounter and replies with the
 * new entry's id. The handler loads the encounter, lets it create the entry, and saves the
 * encounter. It saves the entry a second time only when notes were sent, then replies with
 * Success.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddAdditionalDaysAuthorizedHandler : IMessageHandler<AddAdditionalDaysAuthorized>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;

        public AddAdditionalDaysAuthorizedHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddAdditionalDaysAuthorized message)
        {
            // The message's ParentId is turned into the repository key by replacing every dash
            // with "||", so "12-3" is looked up as "12||3".
            var priorAuthorizationRequest = repository.GetById<PriorAuthorizationEncounter>(message.ParentId.Replace("-", "||"));
            var additonalDaysAuthorizedEntity = priorAuthorizationRequest.AddAdditionalDaysAuthorized(message.DateAuthObtained, message.ReferenceNumber, message.ContactPerson, message.NumberOfAuthorizations);
            repository.SaveChanges(priorAuthorizationRequest);

            // Null or empty notes leave the notes unset and skip the second save.
            if (!string.IsNullOrEmpty(message.AdditionalDaysNotes))
            {
                additonalDaysAuthorizedEntity.AdditionalDaysNotes = message.AdditionalDaysNotes;
                repository.SaveChanges(additonalDaysAuthorizedEntity);
            }
            
            // The reply carries the Id of the new entry, read after the saves, not the Id of the
            // encounter.
            var response = new MessageResponse(message.MessageId, additonalDaysAuthorizedEntity.Id, ResponseType.Success);
            bus.Reply(response);
        }
    }
}
