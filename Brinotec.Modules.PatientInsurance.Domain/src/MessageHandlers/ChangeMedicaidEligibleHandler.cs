/*
 * Rewrites a Medicaid eligibility record in place from a ChangeMedicaidEligible message. The
 * record is loaded by the numeric MedicaidId, each referenced entity is resolved from its id, and
 * every field is overwritten with the message's value. After saving, the handler replies Ok with
 * the record's id. Empty or absent ids resolve to null and so clear the matching reference.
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
    public class ChangeMedicaidEligibleHandler :
        IMessageHandler<ChangeMedicaidEligible>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeMedicaidEligibleHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeMedicaidEligible message)
        {
            // MedicaidId and GroupInsuranceId are numeric strings; long.Parse throws on other text
            // before any field is changed.
            var eligibility = this.repository.GetById<PatientMedicaidEligible>(long.Parse(message.MedicaidId));
            var sex = string.IsNullOrEmpty(message.SexOfInsuredId) ? null : repository.GetById<Common.Models.Sex>(message.SexOfInsuredId);
            var relationship = string.IsNullOrEmpty(message.RelationshipToInsuredId) ? null : repository.GetById<Common.Models.Relationship>(message.RelationshipToInsuredId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : repository.GetById<Common.Models.State>(message.StateId);
            // InsurerId and PlanId are both resolved as Insurer entities; the first becomes
            // Insurer and the second becomes Plan.
            var planInsurer = message.InsurerId.HasValue ? repository.GetById<Common.Models.Insurer>(message.InsurerId) : null;
            var medicaidPlan = message.PlanId.HasValue ? repository.GetById<Common.Models.Insurer>(message.PlanId) : null;
            var groupInsurance = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : repository.GetById<Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            // The filing date is kept only while a card is on file; with CardOnFile false it is
            // cleared even if the message supplies one.
            eligibility.CardFilingDate = message.CardOnFile ? message.CardFilingDate : null;
            eligibility.CardOnFile = message.CardOnFile;
            // The last update is stamped with the current local date, with no time part, and not
            // with a value from the message.
            eligibility.DateOfLastUpdate = DateTime.Today;
            eligibility.GroupInsurance = groupInsurance;
            eligibility.InsuredName = message.InsuredName;
            eligibility.Insurer = planInsurer;
            eligibility.MedicaidDateOfBirth = message.MedicaidDateOfBirth;
            eligibility.MedicaidName = message.MedicaidName;
            eligibility.MedicaidNumber = message.MedicaidNumber;
            eligibility.Plan = medicaidPlan;
            eligibility.PrimaryCareProvider = message.PrimaryCareProvider;
            eligibility.RateCode = message.RateCode;
            eligibility.RelationshipToInsured = relationship;
            eligibility.SexOfInsured = sex;
            eligibility.State = state;

            repository.SaveChanges(eligibility);
            var response = new MessageResponse(message.MessageId, eligibility.Id.ToString(), ResponseType.Ok);
            bus.Reply(response);
        }
    }
}
