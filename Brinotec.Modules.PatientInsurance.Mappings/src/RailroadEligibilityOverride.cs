/*
 * Maps a read-only railroad eligibility row: a date range, an ID number, and Plan, Gender and
 * GroupInsurance lookups that load as null when their key matches no row.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class RailroadEligibilityOverride : IAutoMappingOverride<RailroadEligibility>
    {
        public void Override(AutoMapping<RailroadEligibility> mapping) {
            // Read-only, so NHibernate does not flush changes to these rows.
            mapping.ReadOnly();
            mapping.Map(x => x.StartDate).Column("ELIG__DATE");
            mapping.Map(x => x.EndDate).Column("ELIG__END_DATE");
            // IdNumber is read from the mixed-case ID_Number column.
            mapping.Map(x => x.IdNumber).Column("ID_Number");
            // Plan is an Insurer reference stored in PLAN_NAME.
            mapping.References<Insurer>(x => x.Plan).Column("PLAN_NAME").NotFound.Ignore();
            // Gender has no explicit column, so the conventions supply its foreign key name.
            mapping.References(x => x.Gender).NotFound.Ignore();
            mapping.References<EmployerGroupInsurance>(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();
            mapping.Table("ELIGIBILITY_9000005C9000005_11");
        }
    }
}
