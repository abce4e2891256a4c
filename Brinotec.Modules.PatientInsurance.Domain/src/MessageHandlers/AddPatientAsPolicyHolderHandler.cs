/*
 * Records a patient's private insurance policy and its policy holder. The handler loads the
 * patient's existing private insurance, or starts a new one for that patient, and resolves each
 * optional reference by ID. It builds a PolicyHolderEntity with shortened address fields and a
 * default employment status, and passes it with the other policy details to ChangePrivateInsurer.
 * The insurance record is then saved and its ID returned in the reply.
 */
using System;
using System.Linq;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddPatientAsPolicyHolderHandler : IMessageHandler<AddPatientAsPolicyHolder>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance patientInsurance;

        public AddPatientAsPolicyHolderHandler(IDomainRepository repository, IBus bus, IPatientInsurance patientInsurance)
        {
            this.repository = repository;
            this.bus = bus;
            this.patientInsurance = patientInsurance;
        }
        public void Handle(AddPatientAsPolicyHolder message)
        {
            // Both lookups use the same patient ID, so the private insurance record is fetched by
            // the patient's ID.
            var update = repository.GetById<PatientPrivateInsurance>(message.PatientId);
            var patient = repository.GetById<Patient>(message.PatientId);
            if (patient != null)
            {
                // When the patient is found, its name overwrites the InsuredName sent in the
                // message, and that overwritten value is what ChangePrivateInsurer receives.
                message.InsuredName = patient.Name;
            }

            // A patient without a private insurance record gets a new one here, linked to the
            // patient loaded above.
            if (update == null)
                update = new PatientPrivateInsurance { Patient = patient };

            var insurer = message.InsurerId.HasValue ? repository.GetById<Insurer>(message.InsurerId) : null;
            var relationshipToInsured = string.IsNullOrEmpty(message.RelationshipToInsuredId) ? null : repository.GetById<Common.Models.Relationship>(message.RelationshipToInsuredId);
            // Group and employer IDs must parse as a long; a non-numeric value makes long.Parse
            // throw before anything is saved.
            var group = (string.IsNullOrEmpty(message.GroupId)) ? null : repository.GetById<EmployerGroupInsurance>(long.Parse(message.GroupId));
            var policyHoldersSex = (string.IsNullOrEmpty(message.SexId)) ? null : repository.GetById<Sex>(message.SexId);
            var state = (string.IsNullOrEmpty(message.StateId)) ? null : repository.GetById<State>(message.StateId);
            var employmentStatus = string.IsNullOrEmpty(message.EmploymentStatusId) ? null : repository.GetById<EmploymentStatus>(message.EmploymentStatusId);
            var employer = (string.IsNullOrEmpty(message.EmployerId)) ? null : repository.GetById<Employer>(long.Parse(message.EmployerId));
            CoverageType coverageType = null;
            if (message.CoverageId.HasValue)
            {
                coverageType = repository.GetById<CoverageType>(message.CoverageId);
            }

            // The zip keeps at most five characters: "12345-6789" becomes "12345", "123" stays
            // "123", and null or empty becomes "". With no employment status in the message, the
            // insurance service supplies a default.
            var policyHolder = new PolicyHolderEntity
            {
                NameOfPolicyHolder = message.PolicyHolderName,
                PatientPointer = patient,
                InsuranceCompany = insurer,
                PolicyNumber = message.PolicyNumber,
                CoverageType = coverageType,
                GroupName = group,
                PolicyHoldersSex = policyHoldersSex,
                HoldersAddressStreet = message.Street.Left(30),
                HoldersAddressCity = message.City.Left(15, 3),
                HoldersAddressState = state,
                HoldersAddressZip = string.IsNullOrEmpty(message.Zip) ? "" : message.Zip.Substring(0, Math.Min(5, message.Zip.Length)),
                HoldersTelephoneNumber = message.HolderPhoneNumber,
                HoldersEmploymentStatus = employmentStatus ?? patientInsurance.DefaultEmploymentStatus(),
                Employer = employer,
                CardName = message.CardName,
                EffectiveDate = message.EligibilityStartDate
            };

            // The expiration date and the birth date are set only when present, so a missing value
            // leaves whatever the new entity starts with.
            if (message.EligibilityEndDate.HasValue)
            {
                policyHolder.ExpirationDate = (DateTime)message.EligibilityEndDate;
            }
            if (message.DateOfBirth.HasValue)
            {
                policyHolder.DateOfBirth = (DateTime)message.DateOfBirth;
            }

            // Every "-" in the private insurance ID is replaced by "||", so "A-B-C" becomes
            // "A||B||C"; a null ID stays null.
            update.ChangePrivateInsurer(message.PrivateInsuranceId == null ? null : message.PrivateInsuranceId.Replace("-", "||"), insurer, policyHolder, relationshipToInsured, coverageType, message.InsuredName, message.MemberNumber, message.PersonCode, message.PrimaryCareProvider, message.CardFilingDate, message.CardOnFile, message.EligibilityStartDate, message.EligibilityEndDate, message.PolicyNumber);
            repository.SaveChanges(update);

            // The reply carries the insurance record's ID, read after the save.
            var response = new MessageResponse(message.MessageId, update.Id, ResponseType.Success, null);
            bus.Reply(response);
        }
    }
}
