/*
 * Handles adding a policy member to a patient's private insurance. It loads the patient's private
 * insurance record by patient id and creates an unsaved one when none is found. When the patient
 * exists, it copies the patient's name into the message. It resolves the optional insurer, policy
 * holder, relationship and coverage ids, then passes them with the message fields to
 * ChangePrivateInsurer. Last, it saves the record and replies with its id.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddPrivateInsuranceHandler : IMessageHandler<AddPolicyMemberToPrivateInsurance>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddPrivateInsuranceHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddPolicyMemberToPrivateInsurance message)
        {
            var patientPrivateInsurance = repository.GetById<PatientPrivateInsurance>(message.PatientId);

            // The same patient id keys both the Patient and its PatientPrivateInsurance record.
            var Patient = repository.GetById<Patient>(message.PatientId);

            if (Patient != null)
            {
                // A found patient's name overrides whatever InsuredName the message carried.
                message.InsuredName = Patient.Name;
            }

            if (patientPrivateInsurance == null)
            {
                // The new record is linked to the patient, which is null when no patient was found
                // for the id.
                patientPrivateInsurance = new PatientPrivateInsurance
                {
                    Patient = Patient
                };
            }

            var insurer = message.InsurerId.HasValue ? repository.GetById<Insurer>(message.InsurerId) : null;
            // The policy holder entity is keyed by long, but its id arrives as a string. Empty
            // means no holder, and a non-numeric value makes long.Parse throw.
            var policyHolder = string.IsNullOrEmpty(message.PolicyHolderId) ? null : repository.GetById<PolicyHolderEntity>(long.Parse(message.PolicyHolderId));
            var relation = string.IsNullOrEmpty(message.RelationshipToInsuredId) ? null : repository.GetById<Relationship>(message.RelationshipToInsuredId);
            CoverageType type = null;
            if (message.CoverageId.HasValue)
            {
                type = repository.GetById<CoverageType>(message.CoverageId);
            }
            
            patientPrivateInsurance.ChangePrivateInsurer(null, insurer, policyHolder, relation, type, message.InsuredName,
                                                         message.MemberNumber, message.PersonCode, message.PrimaryCareProvider,
                                                         message.CardFilingDate, message.CardOnFile, message.EligibilityStartDate,
                                                         message.EligibilityEndDate, message.PolicyNumber);
            repository.SaveChanges(patientPrivateInsurance);
            // The response carries the record's Id as read after SaveChanges.
            var response = new MessageResponse(message.MessageId, patientPrivateInsurance.Id, ResponseType.Ok, null);
            bus.Reply(response);
        }
    }
}
