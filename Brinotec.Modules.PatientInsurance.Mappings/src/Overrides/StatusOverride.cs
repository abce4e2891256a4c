/*
 * Maps Status to a code/meaning lookup table: the CODE column is the identifier and MEANING
 * supplies Name, with the remaining members left to automapping.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class StatusOverride : IAutoMappingOverride<Status>
    {
        public void Override(AutoMapping<Status> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("ASSIGNED_TO_BENEFIT_COORD_9000044C9000044_11_SOC_STATUS");
        }
    }
}
