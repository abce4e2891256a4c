/*
 * Removes one eligibility from a patient's Medicaid record. It loads the record by the parent id
 * parsed to long, removes the eligibility, saves, and replies with the record's id as a string.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class RemoveMedicaidEligibilityHandler : IMessageHandler<RemoveMedicaidEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public RemoveMedicaidEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(RemoveMedicaidEligibility message)
        {
            // The Medicaid record is keyed by long, unlike the Medicare and Railroad records,
            // which take the string directly; long.Parse throws on a non-numeric ParentId.
            var MedicaidEntity = repository.GetById<PatientMedicaidEligible>(long.Parse(message.ParentId));
            MedicaidEntity.RemoveMedicaidEligibility(message.EligibilityId);
            repository.SaveChanges(MedicaidEntity);
            var response = new MessageResponse(message.MessageId, MedicaidEntity.Id.ToString(), ResponseType.Ok, null);
            bus.Reply(response);
        }
    }
}
