/*
 * Points the automapped RhiStatus at its table, using CODE as the identifier and MEANING as the
 * name, with other members following the automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class RhiStatusOverride : IAutoMappingOverride<RhiStatus>
    {
        public void Override(AutoMapping<RhiStatus> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");

            mapping.Table("RESTRICTED_HEALTH_INFORMATION_SOC_STATUS_CODE");

        }
    }
}
