namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using Domain.Domain;
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using NHibernate.Type;
    using Common.Models;
    using Models;

    public class PatientMedicaidEligibilityMap : ClassMap<PatientMedicaidEligibility>
    {
        public PatientMedicaidEligibilityMap()
        {
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIdentityGenerator), m => m.AddParam("key2Property", "IEN").AddParam("key1Property", "MedicaidEligible"));

                // IEN is written on insert but is left out of every UPDATE statement.
                Map(x => x.IEN).Column("IEN").Not.Update();
                Map(x => x.StartDate).Column("ELIG__DATE").CustomType<CacheDateType>();
                Map(x => x.EndDate).Column("ELIG__END_DATE").CustomType<CacheDateType>(); 
                Map(x => x.CoverageType).Column("COVERAGE_TYPE").CustomType<NullStringType>();
                
                References(x => x.MedicaidEligible).Column("MEDICAID_ELIGIBLE").NotFound.Ignore();

            Table("ELIGIBILITY_DATES_9000004C9000004_11");
        }
    }

    public class PatientMedicaidEligibleMap : ClassMap<PatientMedicaidEligible>
    {
        public PatientMedicaidEligibleMap()
        {
            // The database produces parent ids on insert.
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();

            Map(x => x.DateOfLastUpdate).Column("DATE_OF_LAST_UPDATE").CustomType<CacheDateType>();
            Map(x => x.MedicaidDateOfBirth).Column("MEDICAID_DATE_OF_BIRTH").CustomType<CacheDateType>();
            Map(x => x.MedicaidName).Column("MEDICAID_NAME");
            Map(x => x.MedicaidNumber).Column("MEDICAID_NUMBER");
            Map(x => x.PrimaryCareProvider).Column("PRIMARY_CARE_PROVIDER");
            Map(x => x.RateCode).Column("RATE_CODE").CustomType<NullStringType>();
            Map(x => x.InsuredName).Column("NAME_OF_INSURED");
            Map(x => x.CardOnFile).Column("MEDICAID_CARD_COPY_ON_FILE").CustomType<YesNoType>();
            Map(x => x.CardFilingDate).Column("DATE_MCD_CC_WAS_OBTAINED").CustomType<CacheDateType>();

            // Each of these references loads through its own select, and a key that points to no
            // row gives null rather than an exception.
            References(x => x.Patient).Column("PATIENT_NAME").Fetch.Select().NotFound.Ignore();
            References(x => x.RelationshipToInsured).Column("RELATIONSHIP_TO_INSURED").Fetch.Select().NotFound.Ignore();
            References(x => x.SexOfInsured).Column("SEX_OF_INSURED").Fetch.Select().NotFound.Ignore();
            References(x => x.State).Column("STATE").Fetch.Select().NotFound.Ignore();
            References(x => x.Insurer).Column("INSURER_POINTER").Fetch.Select().NotFound.Ignore();
            // GroupInsurance is the one reference here without Fetch.Select, so it keeps the
            // default fetch setting.
            References(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();
            References(x => x.Plan).Column("PLAN_NAME").Fetch.Select().NotFound.Ignore();

            // Because the collection is inverse, the link is stored in the children's
            // MEDICAID_ELIGIBLE column, not written from this side. A child removed from the bag
            // has its row deleted. The bag loads on first access and has no set order.
            HasMany(x => x.Eligibilities).KeyColumn("MEDICAID_ELIGIBLE")
                .Inverse()
                .Cascade.AllDeleteOrphan()
                .LazyLoad()
                .AsBag();

            Table("MEDICAID_ELIGIBLE");
        }
    }
}
