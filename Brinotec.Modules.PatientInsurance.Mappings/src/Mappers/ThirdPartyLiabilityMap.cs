/*
 * Maps two insurance records to their tables with FluentNHibernate. The third-party liability
 * record takes its key from a patient and owns a bag of injury dates. The workers' compensation
 * injury entry maps claim, date and text columns, plus several many-to-one references that may
 * point at missing rows.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class ThirdPartyLiabilityMap : ClassMap<ThirdPartyLiability>
    {
        public ThirdPartyLiabilityMap()
        {
            // The id is copied from the associated Patient, so Patient must be set before the
            // first save, and both rows then share one key.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");
            // With NotFound.Ignore, a PATIENT_NAME value that matches no patient loads as null
            // instead of raising an error.
            References(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();
            // Inverse leaves the THIRD_PARTY_LIABILITY key column to the child side. Saves and
            // updates cascade to the injury dates but deletes do not, and the bag loads only on
            // first access.
            HasMany(x => x.DateOfThirdPartyInjuries).AsBag().KeyColumn("THIRD_PARTY_LIABILITY").Inverse().
                Cascade.SaveUpdate().LazyLoad();
            Table("THIRD_PARTY_LIABILITY");
        }
    }   

    public class WorkmansCompensationInjuryEntryMap : ClassMap<WorkmansCompensationInjuryEntry>
    {
        public WorkmansCompensationInjuryEntryMap()
        {
            // Row ids come from the custom generator, which is given the IEN column and the
            // WorkmansCompensation property as parameters.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "WorkmansCompensation"));
            // YesNoType stores the boolean as Y or N.
            Map(x => x.ClaimFiled).Column("CLAIM_FILED").CustomType<NHibernate.Type.YesNoType>();
            Map(x => x.ClaimNumber).Column("CLAIM_NUMBER").CustomType<NullStringType>();
            Map(x => x.ContactInfo).Column("Contact_Info").CustomType<NullStringType>();
            Map(x => x.DateOfInjury).Column("DATE_OF_WC_INJURY").CustomType<CacheDateType>();
            Map(x => x.DateLastWorked).Column("Date_Last_Worked").CustomType<CacheDateType>();
            Map(x => x.DescOfInjury).Column("DESC_OF_INJURY").CustomType<NullStringType>();
            Map(x => x.DisabilityEndDate).Column("Disability_End_Date").CustomType<CacheDateType>();
            Map(x => x.DisabilityStartDate).Column("Disability_Start_Date").CustomType<CacheDateType>();
            Map(x => x.EffectiveDate).Column("Effective_Date").CustomType<CacheDateType>();
            Map(x => x.ExpirationDate).Column("Expiration_Date").CustomType<CacheDateType>();
            Map(x => x.Notes).Column("Notes").CustomType<NullStringType>();
            Map(x => x.PatientsAttorney).Column("NAME_OF_PATIENTS_ATTORNEY").CustomType<NullStringType>();
            Map(x => x.TypeOfAccident).Column("Type_Of_Accident").CustomType<NullStringType>();
            Map(x => x.WorkReturnAuthDate).Column("Work_Return_Auth_Date").CustomType<CacheDateType>();
            Map(x => x.DateCaseClosed).Column("DATE_CASE_CLOSED").CustomType<CacheDateType>();
            // This and the other references below ignore a key with no matching row and load it as
            // null.
            References(x => x.WorkmansCompensation).Column("WORKMANS_COMPENSATION").NotFound.Ignore();
            // Fetch.Select loads the insurer, claim status and employer each with a separate query
            // rather than a join.
            References(x => x.Insurer).Column("ENTITY").Fetch.Select().NotFound.Ignore();
            References(x => x.ClaimStatus).Column("Claim_Status").Fetch.Select().NotFound.Ignore();
            References(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();
            References(x => x.PatientsEmployer).Column("PATIENTS_EMPLOYER").Fetch.Select().NotFound.Ignore();
            Table("DATE_OF_WC_INJURY_9000042C9000042_11");
        }
    }     
}
