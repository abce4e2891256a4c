namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using Common.Models;
    using Domain.Domain;
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Models;
    using NHibernate.Type;

    public class PatientRailroadEligibilityMap : ClassMap<PatientRailroadEligibility>
    {
        public PatientRailroadEligibilityMap()
        {
            // Ids come from CompositeIncrementGenerator, with IEN as the max column and
            // RailroadEligible as the key property.
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIncrementGenerator), m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "RailroadEligible"));

            Map(x => x.StartDate).Column("ELIG__DATE").CustomType<CacheDateType>();
            Map(x => x.EndDate).Column("ELIG__END_DATE").CustomType<CacheDateType>();
            Map(x => x.CoverageType).Column("COVERAGE_TYPE");
            Map(x => x.MedicareName).Column("MEDICARE_NAME");
            Map(x => x.IdNumber).Column("ID_Number").CustomType<NullStringType>();
            Map(x => x.PersonCode).Column("PERSON_CODE").CustomType<NullStringType>();
            Map(x => x.DateOfBirth).Column("DATE_OF_BIRTH").CustomType<CacheDateType>();

            References(x => x.RailroadEligible).Column("RAILROAD_ELIGIBLE").NotFound.Ignore();
            // Plan and Gender are each read with a separate select, and a missing target becomes
            // null.
            References(x => x.Plan).Column("PLAN_NAME").Fetch.Select().NotFound.Ignore();
            References(x => x.Gender).Column("GENDER").Fetch.Select().NotFound.Ignore();
            References(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();
            Table("ELIGIBILITY_9000005C9000005_11");
        }
    }
}
