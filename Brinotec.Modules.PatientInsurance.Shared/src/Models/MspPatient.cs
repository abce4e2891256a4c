/*
 * Holds one patient's Medicare secondary payer questionnaire as flat properties, named P1 to P6
 * after the parts of the form, plus the survey and signature dates and the person who completed
 * it. Values are stored exactly as set: no dependent date, insurer or employer is cleared when the
 * answer it follows is changed to no.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The full Medicare secondary payer questionnaire of a patient (MSP_PATIENT), parts 1 to 6.
    /// </summary>
    public class MspPatient : Model<long>
    {
        /// <summary>
        /// Not nullable, so a record built without a survey date reads DateTime.MinValue.
        /// </summary>
        public DateTime DateSurveyGiven { get; set; }

        public Patient Patient { get; set; }

        /// <summary>
        /// Null means not yet answered, which differs from false; every bool? answer below follows
        /// the same three-state rule.
        /// </summary>
        public bool? IsMspPatient { get; set; }

        public MedicareSecondaryReason MedicareSecondaryReason { get; set; }

        public Person WhoCompletedTheForm { get; set; }

        public DateTime? SignatureDate { get; set; }

        public bool? P1ReceivingBlBenefits { get; set; }

        public DateTime? P1DateBlackLungBenefitsBegan { get; set; }

        public bool? P1ServicesPaidByGovtProgram { get; set; }

        public bool? P1HasTheDvaAgreedToPay { get; set; }

        public bool? P1WasThisWorkRelated { get; set; }

        public DateTime? P1DateOfInjuryIllness { get; set; }

        /// <summary>
        /// The compensation plan and the employer are references to Insurer and Employer records,
        /// while the policy number is free text.
        /// </summary>
        public Insurer P1NameOfWorkmansCompPlan { get; set; }

        public string P1PatientsPolicyOrIdNumber { get; set; }

        public Employer P1NameOfPatientsEmployer { get; set; }

        public bool? P2WasThisNonWorkRelated { get; set; }

        /// <summary>
        /// Part 2 holds two independent insurer and claim number pairs: one for the third-party
        /// insurer and one for another responsible party.
        /// </summary>
        public DateTime? P2DateOfAccident { get; set; }

        public Insurer P2NameOfTplInsurer { get; set; }

        public string P2TplClaimNumber { get; set; }

        public bool? P2WasAnotherPartyResponsible { get; set; }

        public Insurer P2ResponsiblePartyInsurer { get; set; }

        public string P2ResponsiblePartyClaimNumber { get; set; }

        public EntitledToMedicareBasedOn P3EntitledToMedicareBasedOn { get; set; }

        /// <summary>
        /// Parts 4 and 5 repeat the employment questions for the patient and for a spouse or family
        /// member. Each part has its own employer size flags: 20 or more in part 4, 100 or more in
        /// part 5.
        /// </summary>
        public bool? P4AreYouCurrentlyEmployed { get; set; }

        public Employer P4PatientsEmployer { get; set; }

        public DateTime? P4DateOfRetirement { get; set; }

        public bool? P4IsSpouseCurrentlyEmployed { get; set; }

        public Employer P4SpousesEmployer { get; set; }

        public DateTime? P4SpousesDateOfRetirement { get; set; }

        public bool? P4GhpBasedOnSpouseEmp { get; set; }

        public bool? P4DoesGhpEmploy20_OrMore { get; set; }

        public Insurer P4Ghp { get; set; }

        public string P4PolicyIdNumber { get; set; }

        public string P4GroupIdNumber { get; set; }

        public string P4PolicyHolder { get; set; }

        public Relationship P4RelationshipToPatient { get; set; }

        public bool? P5AreYouCurrentlyEmployed { get; set; }

        public Employer P5Employer { get; set; }

        public DateTime? P5DateOfRetirement { get; set; }

        public bool? P5FamilyMbrEmployed { get; set; }

        public Employer P5FamilyMbrsEmployer { get; set; }

        public bool? P5GhpBasedOnMbrEmploy { get; set; }

        public bool? P5GhpEmploys100_OrMore { get; set; }

        public Insurer P5Ghp { get; set; }

        public string P5PolicyIdNumber { get; set; }

        public string P5GroupIdNumber { get; set; }

        public string P5PolicyHolder { get; set; }

        public Relationship P5RelationshipToPatient { get; set; }

        public bool? P6DoYouHaveGhp { get; set; }

        public Insurer P6Ghp { get; set; }

        public string P6PolicyIdNumber { get; set; }

        public string P6GroupIdNumber { get; set; }

        public string P6PolicyHolder { get; set; }

        public Relationship P6RelationshipToPatient { get; set; }

        public Employer P6Employer { get; set; }

        /// <summary>
        /// The transplant, dialysis and training dates are separate nullable values and are not
        /// checked against each other or against their answers.
        /// </summary>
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
