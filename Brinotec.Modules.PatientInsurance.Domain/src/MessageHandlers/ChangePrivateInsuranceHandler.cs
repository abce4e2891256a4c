/*
 * Handles a ChangePrivateInsurancePolicyMember message by updating a patient's private insurance.
 * That insurance is kept per patient and created when missing. The insured name is forced to the
 * patient's name. The insurer, policy holder, relationship and coverage are resolved, and the
 * policy holder's expiration date is synced for relationship "25". Everything is passed to
 * ChangePrivateInsurer, then the insurance is saved and its Id sent back.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangePrivateInsuranceHandler : IMessageHandler<ChangePrivateInsurancePolicyMember>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangePrivateInsuranceHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangePrivateInsurancePolicyMember message)
        {
            // Both lookups use PatientId, so the private insurance record is keyed by the patient.
            var ppi = this.repository.GetById<PatientPrivateInsurance>(message.PatientId);
            var patientEntity = this.repository.GetById<Patient>(message.PatientId);
            if (ppi == null)
            {
                ppi = new PatientPrivateInsurance()
                {
                    Patient = patientEntity
                };
            }
            // Whatever name the message carries, the patient's own name is what gets stored. This
            // dereferences patientEntity, so the patient must exist.
            if (message.InsuredName != patientEntity.Name)
            {
                message.InsuredName = patientEntity.Name;
            }
            
            var insurer = message.InsurerId != null ? this.repository.GetById<Insurer>(message.InsurerId) : null;
            // PolicyHolderId is parsed as a long, so a non-numeric value throws FormatException.
            var policyHolder = string.IsNullOrEmpty(message.PolicyHolderId) ? null : this.repository.GetById<PolicyHolderEntity>(long.Parse(message.PolicyHolderId));
            var relationship = string.IsNullOrEmpty(message.RelationshipToInsuredId) ? null : this.repository.GetById<Relationship>(message.RelationshipToInsuredId);

            CoverageType coverageLevel = null;
            if (message.CoverageId != null)
            {
                coverageLevel = this.repository.GetById<CoverageType>(message.CoverageId);
            }

            // For relationship id "25" the policy holder's expiration follows the eligibility end
            // date, a missing end date included.
            if (policyHolder != null && message.RelationshipToInsuredId == "25")
            {
                policyHolder.ExpirationDate = message.EligibilityEndDate;
                // The policy holder is saved on its own, before the insurance record.
                this.repository.SaveChanges(policyHolder);
            }
            
            // A null id is passed through as null. Otherwise "-" becomes "||", so "7-2" turns into
            // "7||2".
            ppi.ChangePrivateInsurer(message.PrivateInsuranceId == null ? null : message.PrivateInsuranceId.Replace("-", "||"), insurer, policyHolder,
                relationship, coverageLevel, message.InsuredName, message.MemberNumber,
                message.PersonCode, message.PrimaryCareProvider, message.CardFilingDate,
                message.CardOnFile, message.EligibilityStartDate, message.EligibilityEndDate, message.PolicyNumber);

            repository.SaveChanges(ppi);
            var response = new MessageResponse(message.MessageId, ppi.Id, ResponseType.Done, null);
            this.bus.Reply(response);
        }
    }
}
