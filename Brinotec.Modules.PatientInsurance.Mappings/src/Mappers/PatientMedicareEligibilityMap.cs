/*
 * Maps one Medicare eligibility period to a row of ELIGIBILITY_9000003C9000003_11, with RowId
 * produced by the custom composite generator from IEN and the MedicareEligible property. The
 * MEDICARE_ELIGIBLE column links the row to its parent PatientMedicareEligible, whose collection
 * uses the same column and sorts on this row's ELIG__DATE. Plan, gender and group lookups are
 * resolved through their own columns, and a missing target leaves the property null.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;
    using Brinotec.Modules.PatientInsurance.Models;

    public class PatientMedicareEligibilityMap : ClassMap<PatientMedicareEligibility>
    {
        public PatientMedicareEligibilityMap()
        {
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy
                .Custom(typeof(CompositeIncrementGenerator), m =>
                {
                    m.AddParam("maxColumn", "IEN");
                    // Must stay equal to the MedicareEligible property name below, since it is
                    // only a string.
                    m.AddParam("keyProperty", "MedicareEligible");
                });

            Map(x => x.StartDate).Column("ELIG__DATE").CustomType<CacheDateType>();
            Map(x => x.EndDate).Column("ELIG__END_DATE").CustomType<CacheDateType>();
            Map(x => x.CoverageType).Column("COVERAGE_TYPE");
            Map(x => x.MedicareName).Column("MEDICARE_NAME").CustomType<NullStringType>();
            Map(x => x.IdNumber).Column("ID_Number").CustomType<NullStringType>();
            Map(x => x.PersonCode).Column("PERSON_CODE").CustomType<NullStringType>();
            Map(x => x.DateOfBirth).Column("DATE_OF_BIRTH").CustomType<CacheDateType>();

            // References/Joins
            References<PatientMedicareEligible>(x => x.MedicareEligible).Column("MEDICARE_ELIGIBLE").NotFound.Ignore();
            // Fetch.Select loads the plan with a separate query instead of an outer join in the
            // eligibility query.
            References<Insurer>(x => x.Plan).Column("PLAN_NAME").Fetch.Select().NotFound.Ignore();
            References<Sex>(x => x.Gender).Column("GENDER").Fetch.Select().NotFound.Ignore();
            References<EmployerGroupInsurance>(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();

            Table("ELIGIBILITY_9000003C9000003_11");
        }
    }
}
