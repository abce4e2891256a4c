/*
 * Removes one eligibility from a patient's Medicare record. It loads the record by the message's
 * parent id and asks it to remove the eligibility with the given id. It then saves the record and
 * replies Ok with the record's id turned into a string.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class RemoveMedicareEligibilityHandler : IMessageHandler<RemoveMedicareEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public RemoveMedicareEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(RemoveMedicareEligibility message)
        {
            // ParentId is the patient's IEN, the Medicare record's key.
            var MedicareEntity = repository.GetById<PatientMedicareEligible>(message.ParentId);
            // Removal changes the loaded record in memory; the next line saves it.
            MedicareEntity.RemoveMedicareEligibility(message.EligibilityId);
            repository.SaveChanges(MedicareEntity);
            // Replies with the Medicare record's id, not the id of the removed eligibility.
            var response = new MessageResponse(message.MessageId, MedicareEntity.Id.ToString(), ResponseType.Ok, null);
            bus.Reply(response);
        }
    }
}
