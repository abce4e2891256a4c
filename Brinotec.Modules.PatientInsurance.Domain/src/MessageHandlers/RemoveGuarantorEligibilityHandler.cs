/*
 * Removes one eligibility from a patient guarantor entry. It loads the entry by the rewritten
 * parent id, asks it to drop the eligibility with the given id, saves the entry and replies with
 * that eligibility id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class RemoveGuarantorEligibilityHandler : IMessageHandler<RemoveGuarantorEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public RemoveGuarantorEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(RemoveGuarantorEligibility message)
        {
            // Each '-' in ParentId becomes '||' before the lookup, so "a-b" looks up "a||b".
            var GuarantorEntity = repository.GetById<PatientGuarantorEntry>(message.ParentId.Replace("-", "||"));
            GuarantorEntity.RemoveGuarantorEligibility(message.EligibilityId);
            repository.SaveChanges(GuarantorEntity);
            // Unlike the Medicaid and Medicare handlers, the reply carries the removed eligibility
            // id, not the parent's id.
            var response = new MessageResponse(message.MessageId, message.EligibilityId, ResponseType.Ok, null);
            bus.Reply(response);
        }
    }
}
