/*
 * Removes one eligibility from a patient's Railroad record. It loads the record by the string
 * parent id, removes the eligibility, saves, and replies with the record's id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class RemoveRailroadEligibilityHandler : IMessageHandler<RemoveRailroadEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public RemoveRailroadEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(RemoveRailroadEligibility message)
        {
            var RailroadEntity = repository.GetById<PatientRailroadEligible>(message.ParentId);
            RailroadEntity.RemoveRailroadEligibility(message.EligibilityId);
            repository.SaveChanges(RailroadEntity);
            // The record's Id goes into the response without ToString, unlike the Medicaid and
            // Medicare handlers.
            var response = new MessageResponse(message.MessageId, RailroadEntity.Id, ResponseType.Ok, null);
            bus.Reply(response);
        }
    }
}
