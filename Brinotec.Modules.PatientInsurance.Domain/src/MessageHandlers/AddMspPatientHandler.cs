/*
 * Builds and saves a Medicare secondary payer record for a patient from an AddMspPatient message.
 * The handler rejects a blank patient ID and resolves every referenced patient, reason, person,
 * insurer, employer, entitlement basis and relationship. It then feeds them into a new
 * MspPatientEntity through BeginMspSurvey followed by CompletePageOne to CompletePageSix, one call
 * per page of the survey. All lookups and parses happen before the entity is touched, so one that
 * throws leaves nothing saved. A single SaveChanges persists the whole survey, and the reply
 * carries the new entity's ID.
 */
using System;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddMspPatientHandler : IMessageHandler<AddMspPatient>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddMspPatientHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddMspPatient message)
        {
            // Null, empty and whitespace-only IDs all throw here, before any lookup runs.
            if (string.IsNullOrWhiteSpace(message.PatientId))
                throw new ArgumentNullException();

            var mspPatientEntity = new MspPatientEntity();
            var patient = repository.GetById<Patient>(message.PatientId);
            // String IDs count as absent when null, empty or whitespace-only, so an ID of "  "
            // yields null instead of a lookup.
            var medicareSecondaryReason = !string.IsNullOrWhiteSpace(message.MedicareSecondaryReasonId) ? repository.GetById<Models.MedicareSecondaryReason>(message.MedicareSecondaryReasonId) : null;
            var whoCompletedTheForm = !string.IsNullOrWhiteSpace(message.WhoCompletedTheFormId) ? repository.GetById<Common.Models.Person>(message.WhoCompletedTheFormId) : null;
            // Insurer references use nullable IDs instead: a null value skips the lookup, and when
            // a value is set the nullable itself is passed to GetById.
            var p1NameOfWorkmansCompPlan = message.P1NameOfWorkmansCompPlanId.HasValue ? repository.GetById<Insurer>(message.P1NameOfWorkmansCompPlanId) : null;
            // Employer IDs are strings that must parse as a long: "42" looks up employer 42, while
            // "4 2" or "abc" makes long.Parse throw and aborts the whole message.
            var p1NameOfPatientsEmployer = !string.IsNullOrWhiteSpace(message.P1NameOfPatientsEmployerId) ? repository.GetById<Employer>(long.Parse(message.P1NameOfPatientsEmployerId)) : null;
            var p2NameOfTplInsurer = message.P2NameOfTplInsurerId.HasValue ? repository.GetById<Insurer>(message.P2NameOfTplInsurerId) : null;
            var p2NameOfResponsibleParty = message.P2ResponsiblePartyInsurerId.HasValue ? repository.GetById<Insurer>(message.P2ResponsiblePartyInsurerId) : null;
            var p3EntitledToMedicareBasedOn = !string.IsNullOrWhiteSpace(message.P3EntitledToMedicareBasedOnId) ? repository.GetById<Models.EntitledToMedicareBasedOn>(message.P3EntitledToMedicareBasedOnId) : null;
            var p4PatientsEmployer = !string.IsNullOrWhiteSpace(message.P4PatientsEmployerId) ? repository.GetById<Employer>(long.Parse(message.P4PatientsEmployerId)) : null;
            var p4SpousesEmployer = !string.IsNullOrWhiteSpace(message.P4SpousesEmployerId) ? repository.GetById<Employer>(long.Parse(message.P4SpousesEmployerId)) : null;
            var p4RelationshipToPatient = !string.IsNullOrWhiteSpace(message.P4RelationshipToPatientId) ? repository.GetById<Relationship>(message.P4RelationshipToPatientId) : null;
            var p4Ghp = message.P4GhpId.HasValue ? repository.GetById<Insurer>(message.P4GhpId) : null;
            var p5Employer = !string.IsNullOrWhiteSpace(message.P5EmployerId) ? repository.GetById<Employer>(long.Parse(message.P5EmployerId)) : null;
            var p5FamilyMbrsEmployer = !string.IsNullOrWhiteSpace(message.P5FamilyMbrsEmployerId) ? repository.GetById<Employer>(long.Parse(message.P5FamilyMbrsEmployerId)) : null;
            var p5Ghp = message.P5GhpId.HasValue ? repository.GetById<Insurer>(message.P5GhpId) : null;
            var p5RelationshipToPatient = !string.IsNullOrWhiteSpace(message.P5RelationshipToPatientId) ? repository.GetById<Relationship>(message.P5RelationshipToPatientId) : null;
            var p6Ghp = message.P6GhpId.HasValue ? repository.GetById<Insurer>(message.P6GhpId) : null;
            var p6Employer = !string.IsNullOrWhiteSpace(message.P6EmployerId) ? repository.GetById<Employer>(long.Parse(message.P6EmployerId)): null;
            var p6RelationshipToPatient = !string.IsNullOrWhiteSpace(message.P6RelationshipToPatientId) ? repository.GetById<Relationship>(message.P6RelationshipToPatientId) : null;


            // The survey header starts the entity; pages one to six then fill in their sections in
            // survey order, each taking that page's answers and the references resolved above for
            // it.
            mspPatientEntity.BeginMspSurvey(patient, message.DateSurveyGiven, message.SignatureDate, message.IsMspPatient, medicareSecondaryReason, whoCompletedTheForm);
            mspPatientEntity.CompletePageOne(message.P1ReceivingBlBenefits, message.P1DateBlackLungBenefitsBegan, message.P1DateOfInjuryIllness, p1NameOfWorkmansCompPlan, p1NameOfPatientsEmployer, message.P1ServicesPaidByGovtProgram, message.P1HasTheDvaAgreedToPay, message.P1WasThisWorkRelated, message.P1PatientsPolicyOrIdNumber);
            mspPatientEntity.CompletePageTwo(message.P2WasThisNonWorkRelated, message.P2DateOfAccident, p2NameOfTplInsurer, message.P2TplClaimNumber, message.P2WasAnotherPartyResponsible, p2NameOfResponsibleParty, message.P2ResponsiblePartyClaimNumber);
            // Page three takes only the entitlement basis, which is null when its ID was blank.
            mspPatientEntity.CompletePageThree(p3EntitledToMedicareBasedOn);
            mspPatientEntity.CompletePageFour(message.P4AreYouCurrentlyEmployed, p4PatientsEmployer, message.P4DateOfRetirement, message.P4IsSpouseCurrentlyEmployed, p4SpousesEmployer, message.P4SpousesDateOfRetirement, message.P4GhpBasedOnSpouseEmp, message.P4DoesGhpEmploy20_OrMore, p4Ghp, message.P4PolicyIdNumber, message.P4GroupIdNumber, message.P4PolicyHolder, p4RelationshipToPatient);
            mspPatientEntity.CompletePageFive(message.P5AreYouCurrentlyEmployed, p5Employer, message.P5DateOfRetirement, message.P5FamilyMbrEmployed, p5FamilyMbrsEmployer, message.P5GhpBasedOnMbrEmploy, message.P5GhpEmploys100_OrMore, p5Ghp, message.P5PolicyIdNumber, message.P5GroupIdNumber, message.P5PolicyHolder, p5RelationshipToPatient);
            mspPatientEntity.CompletePageSix(message.P6DoYouHaveGhp, p6Ghp, message.P6PolicyIdNumber, message.P6GroupIdNumber, message.P6PolicyHolder, p6RelationshipToPatient, p6Employer, message.P6RecdKidneyTransplant, message.P6DateOfTransplant, message.P6RecdMaintDialysisTreat, message.P6DateDialysisBegan, message.P6DateTrainingStarted, message.P6Within30MonthPeriod, message.P6McrBasedOnAgeEsrdDisabil, message.P6InitEntitlementToMcr, message.P6WorkAgedOrDisabApply);
            // There is one save after all the pages, so the record is stored with every page
            // applied together.
            repository.SaveChanges(mspPatientEntity);

            // The reply carries the ID read from the entity after the save.
            bus.Reply(new MessageResponse(message.MessageId, mspPatientEntity.Id.ToString(), ResponseType.Success, null));
        }
    }
}
