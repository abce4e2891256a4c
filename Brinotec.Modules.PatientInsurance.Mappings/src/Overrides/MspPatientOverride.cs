/*
 * Maps the MspPatient entity onto the MSP_PATIENT table by naming a column for each questionnaire
 * property, grouped by the P1 to P6 prefixes. Text answers are plain maps, yes/no answers use
 * NHibernate's YesNoType, dates go through CacheDateType, and lookups are many-to-one references
 * that tolerate missing targets. Members not named here keep whatever the automapping conventions
 * give them.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Models;
using NHibernate.Type;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
	public class MspPatientOverride : IAutoMappingOverride<MspPatient>
	{
		/// <summary>
		/// FluentNHibernate automapping calls this with the conventions-derived mapping for
		/// MspPatient, and each call below replaces the column, type or reference settings for one
		/// property.
		/// </summary>
		public void Override(AutoMapping<MspPatient> mapper)
		{
			// CacheDateType from the infrastructure extensions converts between the stored date
			// value and the property; every date column in this mapping uses it, so a new date
			// column should too.
			mapper.Map(x=>x.DateSurveyGiven).Column("DATE_SURVEY_GIVEN").CustomType(typeof(CacheDateType));
			// NotFound.Ignore makes NHibernate load a null reference instead of throwing when the
			// stored key has no matching row; every reference in this mapping is set up this way.
			mapper.References(x=>x.Patient).Column("PATIENT").NotFound.Ignore();
			// YesNoType stores the boolean as a 'Y' or 'N' character rather than as a numeric
			// flag.
			mapper.Map(x => x.IsMspPatient).Column("MSP_PATIENT").CustomType(typeof(YesNoType));
			mapper.References(x => x.MedicareSecondaryReason).Column("MEDICARE_SECONDARY_REASON").NotFound.Ignore();
			mapper.References(x => x.WhoCompletedTheForm).Column("WHO_COMPLETED_THE_FORM").NotFound.Ignore();
			mapper.Map(x=>x.SignatureDate).Column("SIGNATURE_DATE").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P1DateBlackLungBenefitsBegan).Column("DATE_BLACK_LUNG_BENEFITS_BEGAN").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P1DateOfInjuryIllness).Column("DATE_OF_INJURYILLNESS").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P1HasTheDvaAgreedToPay).Column("HAS_THE_DVA_AGREED_TO_PAY").CustomType(typeof(YesNoType));
			mapper.References(x => x.P1NameOfPatientsEmployer).Column("NAME_OF_PATIENTS_EMPLOYER").NotFound.Ignore();
			mapper.References(x => x.P1NameOfWorkmansCompPlan).Column("NAME_OF_WORKMANS_COMP_PLAN").NotFound.Ignore();
			// No custom type is given here, so NHibernate infers the column type from the property
			// type.
			mapper.Map(x => x.P1PatientsPolicyOrIdNumber).Column("PATIENTS_POLICY_OR_ID_NUMBER");
			mapper.Map(x => x.P1ReceivingBlBenefits).Column("RECEIVING_BL_BENEFITS").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P1ServicesPaidByGovtProgram).Column("SERVICES_PAID_BY_GOVT_PROGRAM").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P1WasThisWorkRelated).Column("WAS_THIS_WORK_RELATED").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P2WasThisNonWorkRelated).Column("WAS_THIS_NON_WORK_RELATED").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P2DateOfAccident).Column("DATE_OF_ACCIDENT").CustomType(typeof(CacheDateType));
			mapper.References(x => x.P2NameOfTplInsurer).Column("NAME_OF_TPL_INSURER").NotFound.Ignore();
			// P2TplClaimNumber and P2ResponsiblePartyClaimNumber share a base column name, and the
			// trailing 0 on the second keeps them as two separate columns, so neither name can be
			// changed alone.
			mapper.Map(x => x.P2TplClaimNumber).Column("INSURANCE_CLAIM_NUMBER");
			mapper.Map(x => x.P2WasAnotherPartyResponsible).Column("WAS_ANOTHER_PARTY_RESPONSIBLE").CustomType(typeof(YesNoType));
			mapper.References(x => x.P2ResponsiblePartyInsurer).Column("RESPONSIBLE_PARTY_INSURER").NotFound.Ignore();
			mapper.Map(x => x.P2ResponsiblePartyClaimNumber).Column("INSURANCE_CLAIM_NUMBER0");
			mapper.References(x => x.P3EntitledToMedicareBasedOn).Column("ENTITLED_TO_MEDICARE_BASED_ON").NotFound.Ignore();
			mapper.Map(x=>x.P4AreYouCurrentlyEmployed).Column("ARE_YOU_CURRENTLY_EMPLOYED").CustomType(typeof(YesNoType));
			mapper.References(x => x.P4PatientsEmployer).Column("PATIENTS_EMPLOYER").NotFound.Ignore();
			mapper.Map(x => x.P4DateOfRetirement).Column("P4_DATE_OF_RETIREMENT").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P4IsSpouseCurrentlyEmployed).Column("IS_SPOUSE_CURRENTLY_EMPLOYED").CustomType(typeof(YesNoType));
			mapper.References(x => x.P4SpousesEmployer).Column("SPOUSES_EMPLOYER").NotFound.Ignore();
			mapper.Map(x => x.P4SpousesDateOfRetirement).Column("SPOUSES_DATE_OF_RETIREMENT").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P4GhpBasedOnSpouseEmp).Column("GHP_BASED_ON_SPOUSE_EMP").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P4DoesGhpEmploy20_OrMore).Column("DOES_GHP_EMPLOY_20_OR_MORE").CustomType(typeof(YesNoType));
			mapper.References(x => x.P4Ghp).Column("NAME_OF_GHP").NotFound.Ignore();
			mapper.Map(x => x.P4PolicyIdNumber).Column("P4_POLICY_ID_NUMBER");
			mapper.Map(x => x.P4GroupIdNumber).Column("P4_GROUP_ID_NUMBER");
			mapper.Map(x => x.P4PolicyHolder).Column("P4_POLICY_HOLDER");
			mapper.References(x => x.P4RelationshipToPatient).Column("P4_RELATIONSHIP_TO_PATIENT").NotFound.Ignore();
			// This column has the same base name as the P4 question's column and is told apart
			// only by the trailing 0.
			mapper.Map(x=>x.P5AreYouCurrentlyEmployed).Column("ARE_YOU_CURRENTLY_EMPLOYED0").CustomType(typeof(YesNoType));
			mapper.References(x => x.P5Employer).Column("P5_EMPLOYER").NotFound.Ignore();
			mapper.Map(x => x.P5DateOfRetirement).Column("P5_DATE_OF_RETIREMENT").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P5FamilyMbrEmployed).Column("FAMILY_MBR_EMPLOYED").CustomType(typeof(YesNoType));
			mapper.References(x => x.P5FamilyMbrsEmployer).Column("FAMILY_MBRS_EMPLOYER").NotFound.Ignore();
			mapper.Map(x => x.P5GhpBasedOnMbrEmploy).Column("GHP_BASED_ON_MBR_EMPLOY").CustomType(typeof(YesNoType));
			// The column says EMPLOY where the property says Employs, so only this explicit string
			// links them and the conventions could not derive it.
			mapper.Map(x => x.P5GhpEmploys100_OrMore).Column("GHP_EMPLOY_100_OR_MORE").CustomType(typeof(YesNoType));
			mapper.References(x => x.P5Ghp).Column("GHP_NAME").NotFound.Ignore();
			mapper.Map(x => x.P5PolicyIdNumber).Column("P5_POLICY_ID_NUMBER");
			mapper.Map(x => x.P5GroupIdNumber).Column("P5_GROUP_ID_NUMBER");
			mapper.Map(x => x.P5PolicyHolder).Column("P5_POLICY_HOLDER");
			mapper.References(x => x.P5RelationshipToPatient).Column("P5_RELATIONSHIP_TO_PATIENT").NotFound.Ignore();
			// The three GHP name references use three different columns: NAME_OF_GHP for P4,
			// GHP_NAME for P5 and NAME_OF_GHP0 here.
			mapper.References(x => x.P6Ghp).Column("NAME_OF_GHP0").NotFound.Ignore();
			mapper.References(x => x.P6RelationshipToPatient).Column("P6_RELATIONSHIP_TO_PATIENT").NotFound.Ignore();
			mapper.References(x => x.P6Employer).Column("P6_EMPLOYER").NotFound.Ignore();
			mapper.Map(x => x.P6PolicyIdNumber).Column("P6_POLICY_ID_NUMBER");
			mapper.Map(x => x.P6GroupIdNumber).Column("P6_GROUP_ID_NUMBER");
			mapper.Map(x => x.P6PolicyHolder).Column("P6_POLICY_HOLDER");
			mapper.Map(x => x.P6DateOfTransplant).Column("DATE_OF_TRANSPLANT").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P6DateDialysisBegan).Column("DATE_DIALYSIS_BEGAN").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P6DateTrainingStarted).Column("DATE_TRAINING_STARTED").CustomType(typeof(CacheDateType));
			mapper.Map(x => x.P6RecdKidneyTransplant).Column("RECD_KIDNEY_TRANSPLANT").CustomType(typeof(YesNoType));
			// The trailing underscore is part of the column name and must stay for the column to
			// match.
			mapper.Map(x => x.P6RecdMaintDialysisTreat).Column("RECD_MAINT_DIALYSIS_TREAT_").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P6Within30MonthPeriod).Column("WITHIN_30_MONTH_PERIOD").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P6McrBasedOnAgeEsrdDisabil).Column("MCR_BASED_ON_AGEESRDDISABIL").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P6InitEntitlementToMcr).Column("INIT_ENTITLEMENT_TO_MCR").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P6WorkAgedOrDisabApply).Column("WORK_AGED_OR_DISAB_APPLY").CustomType(typeof(YesNoType));
			mapper.Map(x => x.P6DoYouHaveGhp).Column("DO_YOU_HAVE_GHP").CustomType(typeof(YesNoType));
			// Placing the table call after the column maps does not matter; it names the table
			// that holds all the columns above.
			mapper.Table("MSP_PATIENT");
		}
	}
}
