/*
 * Points automapping for OverbookLevel at its overbook level code table, reading the CODE column
 * as the identifier and the MEANING column as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class OverbookLevelOverride : IAutoMappingOverride<OverbookLevel>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<OverbookLevel> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            // Setting the table after Id and Map gives the same mapping as setting it first.
            mapping.Table("OVERBOOK_USER_9009017_2C9009017_21_SOC_OVERBOOK_LEVEL");
        }
    }
}
