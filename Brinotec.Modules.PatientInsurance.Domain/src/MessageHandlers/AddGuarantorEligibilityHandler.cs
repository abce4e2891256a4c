/*
 * Handles an AddGuarantorEligibility message. It loads the guarantor entry named by the message
 * and adds an eligibility period with the given start and end dates. It then saves the entry and
 * replies Ok on the bus with the id of the newly added eligibility.
 */
#region

using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using System;
using System.Linq;

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddGuarantorEligibilityHandler :
        IMessageHandler<AddGuarantorEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public AddGuarantorEligibilityHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddGuarantorEligibility message)
        {
            // The entry key uses "||" where the message's ParentId has "-", so a ParentId of "5-7"
            // is looked up as "5||7".
            var patientGuarantor = this.repository.GetById<PatientGuarantorEntry>(message.ParentId.Replace("-", "||"));
            patientGuarantor.AddGuarantorEligiblity(message.StartDate, message.EndDate);
            repository.SaveChanges(patientGuarantor);

            // After saving, the last eligibility in the list supplies the reply id, taken to be
            // the one just added.
            var response = patientGuarantor.GuarantorEligibilities.LastOrDefault();
            var messageResponse = new MessageResponse(message.MessageId, response.Id, ResponseType.Ok);
            bus.Reply(messageResponse);

        }
    }
}
