/*
 * Holds one patient's answers to an MSP survey as an aggregate root keyed by long, split into six
 * pages whose properties carry the prefixes P1 to P6. BeginMspSurvey records the header: the
 * patient, the survey and signature dates, the outcome, the reason and who completed the form.
 * Each CompletePage method writes every property with its page's prefix and nothing else. No
 * method enforces an order, so a page can be filled before the header or rewritten any number of
 * times, and each call replaces the whole page, nulls included. Nothing checks answers against
 * each other, for example a date supplied while its yes/no answer is false.
 */
using System;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class MspPatientEntity : AggregateRoot<long>
    {
	    /// <summary>
	    /// DateSurveyGiven is non-nullable, unlike SignatureDate, so BeginMspSurvey always needs a
	    /// survey date while the signature date may stay null.
	    /// </summary>
	    public virtual DateTime DateSurveyGiven { get; set; }
	    public virtual Patient Patient { get; set; }
	    /// <summary>
	    /// This is a three-state answer. Null is stored as its own value and is never turned into
	    /// false, and every other bool? answer on the pages behaves the same way.
	    /// </summary>
	    public virtual bool? IsMspPatient { get; set; }
	    public virtual MedicareSecondaryReason MedicareSecondaryReason { get; set; }
	    public virtual Person WhoCompletedTheForm { get; set; }
	    public virtual DateTime? SignatureDate { get; set; }
	    /// <summary>
	    /// Page-one answers are written together only by CompletePageOne. The digit after P on each
	    /// property names the CompletePage method that sets it.
	    /// </summary>
	    public virtual bool? P1ReceivingBlBenefits { get; set; }
	    public virtual DateTime? P1DateBlackLungBenefitsBegan { get; set; }
	    public virtual bool? P1ServicesPaidByGovtProgram { get; set; }
	    public virtual bool? P1HasTheDvaAgreedToPay { get; set; }
	    public virtual bool? P1WasThisWorkRelated { get; set; }
	    public virtual DateTime? P1DateOfInjuryIllness { get; set; }
	    public virtual Insurer P1NameOfWorkmansCompPlan { get; set; }
	    public virtual string P1PatientsPolicyOrIdNumber { get; set; }
	    public virtual Employer P1NameOfPatientsEmployer { get; set; }
	    public virtual bool? P2WasThisNonWorkRelated { get; set; }
	    public virtual DateTime? P2DateOfAccident { get; set; }
	    public virtual Insurer P2NameOfTplInsurer { get; set; }
	    public virtual string P2TplClaimNumber { get; set; }
	    public virtual bool? P2WasAnotherPartyResponsible { get; set; }
	    public virtual Insurer P2ResponsiblePartyInsurer { get; set; }
	    public virtual string P2ResponsiblePartyClaimNumber { get; set; }
	    public virtual EntitledToMedicareBasedOn P3EntitledToMedicareBasedOn { get; set; }
	    public virtual bool? P4AreYouCurrentlyEmployed { get; set; }
	    public virtual Employer P4PatientsEmployer { get; set; }
	    public virtual DateTime? P4DateOfRetirement { get; set; }
	    public virtual bool? P4IsSpouseCurrentlyEmployed { get; set; }
	    public virtual Employer P4SpousesEmployer { get; set; }
	    public virtual DateTime? P4SpousesDateOfRetirement { get; set; }
	    public virtual bool? P4GhpBasedOnSpouseEmp { get; set; }
	    /// <summary>
	    /// Page four's employer-size answer and page five's P5GhpEmploys100_OrMore are separate
	    /// properties that are set independently. Neither is derived from the other.
	    /// </summary>
	    public virtual bool? P4DoesGhpEmploy20_OrMore { get; set; }
	    public virtual Insurer P4Ghp { get; set; }
	    public virtual string P4PolicyIdNumber { get; set; }
	    public virtual string P4GroupIdNumber { get; set; }
	    public virtual string P4PolicyHolder { get; set; }
	    public virtual Relationship P4RelationshipToPatient { get; set; }
	    public virtual bool? P5AreYouCurrentlyEmployed { get; set; }
	    public virtual Employer P5Employer { get; set; }
	    public virtual DateTime? P5DateOfRetirement { get; set; }
	    public virtual bool? P5FamilyMbrEmployed { get; set; }
	    public virtual Employer P5FamilyMbrsEmployer { get; set; }
	    public virtual bool? P5GhpBasedOnMbrEmploy { get; set; }
	    public virtual bool? P5GhpEmploys100_OrMore { get; set; }
	    public virtual Insurer P5Ghp { get; set; }
	    public virtual string P5PolicyIdNumber { get; set; }
	    public virtual string P5GroupIdNumber { get; set; }
	    public virtual string P5PolicyHolder { get; set; }
	    public virtual Relationship P5RelationshipToPatient { get; set; }
	    public virtual bool? P6DoYouHaveGhp { get; set; }
	    public virtual Insurer P6Ghp { get; set; }
	    public virtual string P6PolicyIdNumber { get; set; }
	    public virtual string P6GroupIdNumber { get; set; }
	    public virtual string P6PolicyHolder { get; set; }
	    public virtual Relationship P6RelationshipToPatient { get; set; }
	    public virtual Employer P6Employer { get; set; }
	    public virtual bool? P6RecdKidneyTransplant { get; set; }
	    public virtual DateTime? P6DateOfTransplant { get; set; }
	    public virtual bool? P6RecdMaintDialysisTreat { get; set; }
	    public virtual DateTime? P6DateDialysisBegan { get; set; }
	    public virtual DateTime? P6DateTrainingStarted { get; set; }
	    public virtual bool? P6Within30MonthPeriod { get; set; }
	    public virtual bool? P6McrBasedOnAgeEsrdDisabil { get; set; }
	    public virtual bool? P6InitEntitlementToMcr { get; set; }
	    public virtual bool? P6WorkAgedOrDisabApply { get; set; }

        /// <summary>
        /// Sets only the header properties and leaves any stored page answers as they are. Calling
        /// it again on a filled survey changes the header without clearing the pages, and no
        /// argument is checked for null.
        /// </summary>
        public virtual void BeginMspSurvey(Patient patient, DateTime dateSurveyGiven, DateTime? signatureDate, bool? isMspPatient,
	        MedicareSecondaryReason reason,
	        Person whoCompletedTheForm)
        {
            Patient = patient;
            DateSurveyGiven = dateSurveyGiven;
            SignatureDate = signatureDate;
            IsMspPatient = isMspPatient;
            MedicareSecondaryReason = reason;
            WhoCompletedTheForm = whoCompletedTheForm;
        }

        /// <summary>
        /// The parameters do not follow the property order: dateOfInjury, nameOfWorkmansCompPlan
        /// and patientsEmployer come before the government-program and DVA answers. Positional
        /// callers must follow this signature, not the property list. Each call overwrites all nine
        /// page-one properties.
        /// </summary>
        public virtual void CompletePageOne(bool? recievingBlBenefits, DateTime? dateBlBenefitsBegan,
	        DateTime? dateOfInjury, Insurer nameOfWorkmansCompPlan,
	        Employer patientsEmployer, bool? servicesPaidByGovtProgram, bool? hasTheDvaAgreedToPay,
	        bool? wasThisWorkRelated, string patientsPolicyOrIdNumber)
        {
            P1ReceivingBlBenefits = recievingBlBenefits;
            P1DateBlackLungBenefitsBegan = dateBlBenefitsBegan;
            P1DateOfInjuryIllness = dateOfInjury;
            P1NameOfWorkmansCompPlan = nameOfWorkmansCompPlan;
            P1NameOfPatientsEmployer = patientsEmployer;
            P1ServicesPaidByGovtProgram = servicesPaidByGovtProgram;
            P1HasTheDvaAgreedToPay = hasTheDvaAgreedToPay;
            P1WasThisWorkRelated = wasThisWorkRelated;
            P1PatientsPolicyOrIdNumber = patientsPolicyOrIdNumber;
        }

        /// <summary>
        /// Overwrites all seven page-two properties. The third-party insurer and its claim number
        /// are stored separately from the responsible-party insurer and its claim number, and
        /// nothing copies one pair into the other.
        /// </summary>
        public virtual void CompletePageTwo(bool? wasThisNonWorkRelated, DateTime? dateOfAccident, Insurer tplInsurer,
	        string tplClaimNumber,
	        bool? wasAnotherPartyResponsible, Insurer responsiblePartyInsurer, string responsiblePartyClaimNumber)
        {
            P2WasThisNonWorkRelated = wasThisNonWorkRelated;
            P2DateOfAccident = dateOfAccident;
            P2NameOfTplInsurer = tplInsurer;
            P2TplClaimNumber = tplClaimNumber;
            P2WasAnotherPartyResponsible = wasAnotherPartyResponsible;
            P2ResponsiblePartyInsurer = responsiblePartyInsurer;
            P2ResponsiblePartyClaimNumber = responsiblePartyClaimNumber;
        }

        /// <summary>
        /// Page three has a single answer, so this replaces it outright with whatever value is
        /// passed.
        /// </summary>
        public virtual void CompletePageThree(EntitledToMedicareBasedOn entitledToMedicareBasedOn)
        {
            P3EntitledToMedicareBasedOn = entitledToMedicareBasedOn;
        }

        /// <summary>
        /// Writes all thirteen page-four properties. The patient's and the spouse's employment
        /// answers are stored side by side without cross-checks, so a retirement date is kept even
        /// when areYouCurrentlyEmployed is true.
        /// </summary>
        public virtual void CompletePageFour(bool? areYouCurrentlyEmployed, Employer patientsEmployer,
	        DateTime? dateOfRetirement, bool? isSpouseEmployed,
	        Employer spousesEmployer, DateTime? spousesDateOfRetirement, bool? ghpBasedOnSpouseEmp,
	        bool? doesGhpEmploy20OrMore, Insurer ghp,
	        string policyId, string groupId, string policyHolder, Relationship relationshipToPatient)
        {
            P4AreYouCurrentlyEmployed = areYouCurrentlyEmployed;
            P4PatientsEmployer = patientsEmployer;
            P4DateOfRetirement = dateOfRetirement;
            P4IsSpouseCurrentlyEmployed = isSpouseEmployed;
            P4SpousesEmployer = spousesEmployer;
            P4SpousesDateOfRetirement = spousesDateOfRetirement;
            P4GhpBasedOnSpouseEmp = ghpBasedOnSpouseEmp;
            P4DoesGhpEmploy20_OrMore = doesGhpEmploy20OrMore;
            P4Ghp = ghp;
            P4PolicyIdNumber = policyId;
            P4GroupIdNumber = groupId;
            P4PolicyHolder = policyHolder;
            P4RelationshipToPatient = relationshipToPatient;
        }

        /// <summary>
        /// Works like CompletePageFour for page five's twelve properties, with a family member in
        /// place of the spouse. There is no retirement date for that family member. The
        /// ghpBasedOnMbrEmployer argument is stored in P5GhpBasedOnMbrEmploy.
        /// </summary>
        public virtual void CompletePageFive(bool? areYouCurrentlyEmployed, Employer employer, DateTime? dateOfRetirement,
	        bool? familyMbrEmployed,
	        Employer familyMbrsEmployer, bool? ghpBasedOnMbrEmployer, bool? ghpEmploys100OrMore,
	        Insurer ghp, string policyId, string groupId, string policyHolder, Relationship relationshipToPatient)
        {
            P5AreYouCurrentlyEmployed = areYouCurrentlyEmployed;
            P5Employer = employer;
            P5DateOfRetirement = dateOfRetirement;
            P5FamilyMbrEmployed = familyMbrEmployed;
            P5FamilyMbrsEmployer = familyMbrsEmployer;
            P5GhpBasedOnMbrEmploy = ghpBasedOnMbrEmployer;
            P5GhpEmploys100_OrMore = ghpEmploys100OrMore;
            P5Ghp = ghp;
            P5PolicyIdNumber = policyId;
            P5GroupIdNumber = groupId;
            P5PolicyHolder = policyHolder;
            P5RelationshipToPatient = relationshipToPatient;
        }

        /// <summary>
        /// Writes all sixteen page-six properties. The transplant and dialysis dates are stored
        /// whether or not their yes/no answers are true. A positional call that swaps two
        /// neighbouring bool? or DateTime? arguments still compiles and stores each value in the
        /// other's property.
        /// </summary>
        public virtual void CompletePageSix(bool? doYouHaveGhp, Insurer ghp, string policyId, string groupId,
	        string policyHolder,
	        Relationship relationshipToPatient, Employer employer, bool? recdKidneyTransplant,
	        DateTime? dateOfTransplant,
	        bool? recdMaintDialysisTreat, DateTime? dateDialysisBegan, DateTime? dateTrainingStarted,
	        bool? within30MonthPeriod, bool? mcrBasedOnAgeEsrdDisabil, bool? initEntitlementToMcr,
	        bool? workAgedOrDisabApply)
        {
            P6DoYouHaveGhp = doYouHaveGhp;
            P6Ghp = ghp;
            P6PolicyIdNumber = policyId;
            P6GroupIdNumber = groupId;
            P6PolicyHolder = policyHolder;
            P6RelationshipToPatient = relationshipToPatient;
            P6Employer = employer;
            P6RecdKidneyTransplant = recdKidneyTransplant;
            P6DateOfTransplant = dateOfTransplant;
            P6RecdMaintDialysisTreat = recdMaintDialysisTreat;
            P6DateDialysisBegan = dateDialysisBegan;
            P6DateTrainingStarted = dateTrainingStarted;
            P6Within30MonthPeriod = within30MonthPeriod;
            P6McrBasedOnAgeEsrdDisabil = mcrBasedOnAgeEsrdDisabil;
            P6InitEntitlementToMcr = initEntitlementToMcr;
            P6WorkAgedOrDisabApply = workAgedOrDisabApply;
        }
    }
}
