/*
 * Holds two handlers for Medicaid eligibility entries under an existing parent record, loaded by
 * ParentId parsed as a long. One changes a named entry's coverage and dates, then replies with the
 * EligibilityId it was given. The other adds an entry, saves, and replies with the Id of the last
 * entry in Eligibilities.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeMedicaidEligibilityHandler : IMessageHandler<ChangeMedicaidEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeMedicaidEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeMedicaidEligibility message)
        {
            // ParentId must be numeric, or long.Parse throws FormatException. The parent is not
            // created here.
            var me = this.repository.GetById<PatientMedicaidEligible>(long.Parse(message.ParentId));
            me.ChangeMedicaidEligibility(message.EligibilityId, message.CoverageType, message.StartDate, message.EndDate);
                
            repository.SaveChanges(me);
            // The reply echoes the EligibilityId from the message.
            var response = new MessageResponse(message.MessageId, message.EligibilityId, ResponseType.Done, null);
            this.bus.Reply(response);
        }
    }

    public class AddMedicaidEligibilityHandler : IMessageHandler<AddMedicaidEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddMedicaidEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddMedicaidEligibility message)
        {
            // The parent must already exist, and ParentId must parse as a long.
            var me = this.repository.GetById<PatientMedicaidEligible>(long.Parse(message.ParentId));
            me.AddMedicaidEligiblity(message.CoverageType, message.StartDate, message.EndDate);

            repository.SaveChanges(me);
            // This takes the new entry to be the last one in Eligibilities, and it reads the entry
            // after the save so its Id goes into the reply.
            var lastAddedEligibiltity = me.Eligibilities.LastOrDefault();
            var response = new MessageResponse(message.MessageId, lastAddedEligibiltity.Id, ResponseType.Done, null);
            this.bus.Reply(response);
        }
    }
}
