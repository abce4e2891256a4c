/*
 * Maps Hospitalization onto V_HOSPITALIZATION with IEN as the identifier. Coded columns become
 * many-to-one references that tolerate missing targets, while date and flag columns are converted
 * through custom or NHibernate types. Flags use two different conversions, YesNoType and
 * ZeroOneType, and dates use CacheDateType, so any column moved between them must keep the format
 * its stored values already use.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using NHibernate.Type;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class HospitalizationOverride : IAutoMappingOverride<Hospitalization>
    {
        public void Override(AutoMapping<Hospitalization> mapper)
        {
            mapper.Table("V_HOSPITALIZATION");

            mapper.Id(x => x.ID).Column("IEN");

            // Date columns go through the custom CacheDateType rather than a default date mapping.
            mapper.Map(x => x.DateOfDischarge).Column("DATE_OF_DISCHARGE").CustomType<CacheDateType>();
            mapper.Map(x => x.LengthOfStay).Column("LENGTH_OF_STAY");
            // PATIENT_NAME holds the patient key that NHibernate joins on, and NotFound.Ignore
            // leaves Patient null when no patient row matches.
            mapper.References(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();
            mapper.References(x => x.AdmittingService).Column("ADMITTING_SERVICE").NotFound.Ignore();
            mapper.References(x => x.DischargeService).Column("DISCHARGE_SERVICE").NotFound.Ignore();
            mapper.References(x => x.AdmissionType).Column("ADMISSION_TYPE").NotFound.Ignore();
            mapper.References(x => x.DischargeType).Column("DISCHARGE_TYPE").NotFound.Ignore();
            mapper.Map(x => x.NumberOfConsults).Column("NUMBER_OF_CONSULTS");
            mapper.References(x => x.TransferredTo).Column("TRANSFERRED_TO").NotFound.Ignore();
            // NHibernate's YesNoType stores a boolean as the character Y or N, unlike the
            // ZeroOneType flag further down.
            mapper.Map(x => x.MedicareRelease).Column("MEDICARE_RELEASE").CustomType<YesNoType>();
            mapper.References(x => x.AdmittingDiagnosis).Column("ADMITTING_DX").NotFound.Ignore();
            mapper.Map(x => x.AssignmentOfBenefits).Column("ASSIGNMENT_OF_BENEFITS").CustomType<YesNoType>();
            mapper.References(x => x.OverrideAcceptGarralinInptEdit).Column("OVERRIDEACCEPT_GARRALIN_INPT_EDIT").NotFound.Ignore();
            mapper.Map(x => x.CodingIncomplete).Column("CODING_COMPLETE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DischargePlanInitiationDate).Column("DISCHARGE_PLAN_INITIATION_DATE").CustomType<CacheDateType>();
            mapper.References(x => x.AdmissionTypeUb92).Column("ADMISSION_TYPEUB92").NotFound.Ignore();
            mapper.References(x => x.AdmissionSourceUb92).Column("ADMISSION_SOURCEUB92").NotFound.Ignore();
            mapper.References(x => x.DischargeStatusUb92).Column("DISCHARGE_STATUSUB92").NotFound.Ignore();
            mapper.References(x => x.ProApprovalCode).Column("PRO_APPROVAL_CODE").NotFound.Ignore();
            mapper.Map(x => x.BillingReleaseFlag).Column("BILLING_RELEASE_FLAG").CustomType<YesNoType>();
            mapper.Map(x => x.ProAuthorizingNumber).Column("PRO_AUTHORIZATION_NUMBER");
        }
    }
}
