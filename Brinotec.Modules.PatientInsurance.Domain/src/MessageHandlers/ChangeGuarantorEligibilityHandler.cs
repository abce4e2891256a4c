/*
 * Handles ChangeGuarantorEligibility. It loads the guarantor entry and has it update the
 * eligibility named by EligibilityId with new start and end dates. It then saves the entry and
 * replies Ok, echoing that eligibility id.
 */
#region

using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;
using System;

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeGuarantorEligibilityHandler :
        IMessageHandler<ChangeGuarantorEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeGuarantorEligibilityHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeGuarantorEligibility message)
        {
            // Message ids use "-" where the entry key uses "||", so "5-7" is looked up as "5||7".
            var patientInsurance = this.repository.GetById<PatientGuarantorEntry>(message.ParentId.Replace("-", "||"));
            patientInsurance.ChangeGuarantorEligibility(message.EligibilityId, message.StartDate, message.EndDate);
            repository.SaveChanges(patientInsurance);

            // The reply id is copied from the message, not read back from the saved entry.
            var response = new MessageResponse(message.MessageId, message.EligibilityId, ResponseType.Ok);
            bus.Reply(response);
        }
    }
}
