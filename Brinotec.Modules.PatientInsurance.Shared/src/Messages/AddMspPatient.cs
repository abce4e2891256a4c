/*
 * Carries every answer of the Medicare secondary payer questionnaire in one flat patient message.
 * The header fields come first, followed by parts 1 to 6 as groups of properties whose names start
 * with P1 to P6. Nearly all answers are nullable, so an unanswered question stays null instead of
 * taking a default.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Records the full Medicare secondary payer questionnaire of a patient, parts 1 to 6.
    /// </summary>
    [MessageDoc("For adding a Medicare Secondary Payer Questionnaire")]
    public class AddMspPatient : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// The survey date is the one required value; left unset, it becomes DateTime.MinValue.
        /// </summary>
        public DateTime DateSurveyGiven { get; set; }

        public DateTime? SignatureDate { get; set; }

        /// <summary>
        /// Nullable here, unlike the plain bool in AddMspSurvey.
        /// </summary>
        public bool? IsMspPatient { get; set; }

        public string MedicareSecondaryReasonId { get; set; }

        public string WhoCompletedTheFormId { get; set; }

        /// <summary>
        /// Part 1 fields begin here, each a yes/no/null answer or a detail such as a date or an ID.
        /// </summary>
        public bool? P1ReceivingBlBenefits { get; set; }

        public DateTime? P1DateBlackLungBenefitsBegan { get; set; }

        public bool? P1ServicesPaidByGovtProgram { get; set; }

        public bool? P1HasTheDvaAgreedToPay { get; set; }

        public bool? P1WasThisWorkRelated { get; set; }

        public DateTime? P1DateOfInjuryIllness { get; set; }

        /// <summary>
        /// Plan and insurer references in this message are long?, while employer, relationship and
        /// other coded references are string IDs.
        /// </summary>
        public long? P1NameOfWorkmansCompPlanId { get; set; }

        public string P1PatientsPolicyOrIdNumber { get; set; }

        public string P1NameOfPatientsEmployerId { get; set; }

        /// <summary>
        /// Part 2 covers the non-work-related case: the accident date and two pairs of insurer and
        /// claim number.
        /// </summary>
        public bool? P2WasThisNonWorkRelated { get; set; }

        public DateTime? P2DateOfAccident { get; set; }

        public long? P2NameOfTplInsurerId { get; set; }

        public string P2TplClaimNumber { get; set; }

        public bool? P2WasAnotherPartyResponsible { get; set; }

        public long? P2ResponsiblePartyInsurerId { get; set; }

        public string P2ResponsiblePartyClaimNumber { get; set; }

        /// <summary>
        /// Part 3 is a single coded answer.
        /// </summary>
        public string P3EntitledToMedicareBasedOnId { get; set; }

        /// <summary>
        /// Part 4 covers the patient's and the spouse's employment and the related group plan.
        /// </summary>
        public bool? P4AreYouCurrentlyEmployed { get; set; }

        public string P4PatientsEmployerId { get; set; }

        public DateTime? P4DateOfRetirement { get; set; }

        public bool? P4IsSpouseCurrentlyEmployed { get; set; }

        public string P4SpousesEmployerId { get; set; }

        public DateTime? P4SpousesDateOfRetirement { get; set; }

        public bool? P4GhpBasedOnSpouseEmp { get; set; }

        /// <summary>
        /// A yes/no/null answer whose threshold is in its name: 20 here, and 100 in the matching
        /// part 5 question.
        /// </summary>
        public bool? P4DoesGhpEmploy20_OrMore { get; set; }

        public long? P4GhpId { get; set; }

        public string P4PolicyIdNumber { get; set; }

        public string P4GroupIdNumber { get; set; }

        public string P4PolicyHolder { get; set; }

        public string P4RelationshipToPatientId { get; set; }

        /// <summary>
        /// Part 5 follows the layout of part 4, with the FamilyMbr fields in place of the spouse
        /// fields.
        /// </summary>
        public bool? P5AreYouCurrentlyEmployed { get; set; }

        public string P5EmployerId { get; set; }

        public DateTime? P5DateOfRetirement { get; set; }

        public bool? P5FamilyMbrEmployed { get; set; }

        public string P5FamilyMbrsEmployerId { get; set; }

        public bool? P5GhpBasedOnMbrEmploy { get; set; }

        public bool? P5GhpEmploys100_OrMore { get; set; }

        public long? P5GhpId { get; set; }

        public string P5PolicyIdNumber { get; set; }

        public string P5GroupIdNumber { get; set; }

        public string P5PolicyHolder { get; set; }

        public string P5RelationshipToPatientId { get; set; }

        /// <summary>
        /// Part 6 covers the patient's own group plan, followed by the transplant and dialysis
        /// questions and their dates.
        /// </summary>
        public bool? P6DoYouHaveGhp { get; set; }

        public long? P6GhpId { get; set; }

        public string P6PolicyIdNumber { get; set; }

        public string P6GroupIdNumber { get; set; }

        public string P6PolicyHolder { get; set; }

        public string P6RelationshipToPatientId { get; set; }

        public string P6EmployerId { get; set; }

        public bool? P6RecdKidneyTransplant { get; set; }

        public DateTime? P6DateOfTransplant { get; set; }

        public bool? P6RecdMaintDialysisTreat { get; set; }

        public DateTime? P6DateDialysisBegan { get; set; }

        public DateTime? P6DateTrainingStarted { get; set; }

        public bool? P6Within30MonthPeriod { get; set; }

        public bool? P6McrBasedOnAgeEsrdDisabil { get; set; }

        public bool? P6InitEntitlementToMcr { get; set; }

        public bool? P6WorkAgedOrDisabApply { get; set; }
    }
}
