/*
 * Handles ChangeMedicareEligibility. It loads the patient's Medicare record by ParentId and
 * resolves the optional plan insurer, group insurance and sex. These go with the message's
 * coverage, dates and identifiers to ChangeMedicareEligibility for the eligibility named by
 * EligibilityId. The record is then saved and an Ok reply echoes that eligibility id.
 */
#region

using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeMedicareEligibilityHandler :
        IMessageHandler<ChangeMedicareEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeMedicareEligibilityHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeMedicareEligibility message)
        {
            var patientInsurance = this.repository.GetById<PatientMedicareEligible>(message.ParentId);
            // Each optional reference is null when its id is missing or empty, so
            // ChangeMedicareEligibility receives null for it; a present GroupInsuranceId must
            // parse as a long or long.Parse throws.
            var planInsurer = message.PlanId.HasValue ? repository.GetById<Common.Models.Insurer>(message.PlanId) : null;
            var groupInsurance = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : repository.GetById<Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            var sex = string.IsNullOrEmpty(message.GenderId) ? null : repository.GetById<Common.Models.Sex>(message.GenderId);
            patientInsurance.ChangeMedicareEligibility(message.EligibilityId, planInsurer, groupInsurance, sex, message.CoverageType,
                message.DateOfBirth, message.StartDate, message.EndDate, message.IdNumber, message.MedicareName, message.PersonCode);
            repository.SaveChanges(patientInsurance);

            // The reply id is taken from the message and not read back from the saved record.
            var response = new MessageResponse(message.MessageId, message.EligibilityId, ResponseType.Ok);
            bus.Reply(response);
        }
    }
}
