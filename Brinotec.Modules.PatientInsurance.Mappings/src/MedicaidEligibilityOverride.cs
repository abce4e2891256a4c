/*
 * Maps eligibility date ranges to a fixed table, with the start and end dates read from the ELIG__
 * columns.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class MedicaidEligibilityOverride : IAutoMappingOverride<MedicaidEligibility>
    {
        public void Override(AutoMapping<MedicaidEligibility> mapping) {
            // Read-only, so changes to loaded instances are not flushed back.
            mapping.ReadOnly();
            // The identifier is left to the automapping conventions; only these two columns are
            // renamed.
            mapping.Map(x => x.StartDate).Column("ELIG__DATE");
            mapping.Map(x => x.EndDate).Column("ELIG__END_DATE");
            mapping.Table("ELIGIBILITY_DATES_9000004C9000004_11");
        }
    }
}
