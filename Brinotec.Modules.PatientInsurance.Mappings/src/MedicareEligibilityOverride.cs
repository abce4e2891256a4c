/*
 * Maps MedicareEligibility as a read-only entity over an eligibility table, renaming the date and
 * ID columns and linking plan, gender and group rows. A missing related row leaves its property
 * null instead of making the load fail.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.PatientInsurance.Models;

    using Brinotec.Common.Models;

    public class MedicareEligibilityOverride : IAutoMappingOverride<MedicareEligibility>
    {
        public void Override(AutoMapping<MedicareEligibility> mapping)
        {
            mapping.ReadOnly();

            mapping.Map(x => x.StartDate).Column("ELIG__DATE");
            mapping.Map(x => x.EndDate).Column("ELIG__END_DATE");
            mapping.Map(x => x.IdNumber).Column("ID_Number");

            // NotFound.Ignore makes a PLAN_NAME value that matches no plan row load as a null Plan
            // instead of throwing.
            mapping.References(x => x.Plan)
                .Column("PLAN_NAME").NotFound.Ignore();
            // No column is given, so the foreign key column name comes from the automapping
            // conventions.
            mapping.References(x => x.Gender).NotFound.Ignore();

            mapping.References(x => x.GroupInsurance)
                .Column("GROUP_NAME").NotFound.Ignore();

            mapping.Table("ELIGIBILITY_9000003C9000003_11");
        }
    }
}
