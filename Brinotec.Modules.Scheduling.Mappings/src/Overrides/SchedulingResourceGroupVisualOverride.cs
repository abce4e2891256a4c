/*
 * Points SchedulingResourceGroupVisual at the BSDX_RESOURCE_GROUP table. All of its columns come
 * from the automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class SchedulingResourceGroupVisualOverride : IAutoMappingOverride<SchedulingResourceGroupVisual>
    {
        public void Override(AutoMapping<SchedulingResourceGroupVisual> mapping)
        {
            mapping.Table("BSDX_RESOURCE_GROUP");
        }
    }
}
