/*
 * Handles a ChangeThirdPartyLiability message by passing the injury, policy, responsible party,
 * attorney, claim, work and disability fields to the patient's third-party liability record. The
 * record is loaded by PatientId and is not created here. After the save, the handler replies Done
 * with the record's Id.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeThirdPartyLiabilityHandler : IMessageHandler<ChangeThirdPartyLiability>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeThirdPartyLiabilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeThirdPartyLiability message)
        {
            // The third-party liability record is keyed by the patient id, like the private
            // insurance record.
            var tpl = this.repository.GetById<ThirdPartyLiability>(message.PatientId);
            var insurer = message.InsurerId != null ? this.repository.GetById<Insurer>(message.InsurerId) : null;
            // GroupInsuranceId is parsed as a long, so a non-numeric value throws FormatException.
            var groupInsurance = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : this.repository.GetById<EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            

            // The entry id is passed as null when absent. Otherwise "-" becomes "||", so "5-1"
            // reaches the entity as "5||1".
            tpl.ChangeDateOfThirdPartyInjury(message.ThirdPartyLiabilityId == null ? null : message.ThirdPartyLiabilityId.Replace("-", "||"), 
                message.DateOfInjury, insurer, message.PolicyNumber, message.EffectiveDate, message.EndingDate,
                groupInsurance, message.ResponsiblePartyName, message.ResponsiblePartySsn, 
                message.PatientsAttorney, message.CauseOfInjury, message.DescriptionOfInjury, message.Notes,
                message.ClaimNumber, message.DateLastWorked, message.DisabilityStartDate, message.DisabilityEndDate,
                message.WorkReturnAuthDate, message.ContactInfo);
                
            
            repository.SaveChanges(tpl);
            var response = new MessageResponse(message.MessageId, tpl.Id, ResponseType.Done, null);
            this.bus.Reply(response);
        }
    }
}
