/*
 * Maps SchedulingResourceGroup to BSDX_RESOURCE_GROUP and links it to resources through a join
 * table as the many-to-many collection GrouvellaTos.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class SchedulingResourceGroupOverride : IAutoMappingOverride<SchedulingResourceGroup>
    {

        public void Override(FluentNHibernate.Automapping.AutoMapping<SchedulingResourceGroup> mapping)
        {
            mapping.Table("BSDX_RESOURCE_GROUP");
            // Each join row pairs a BSDX_RESOURCE_GROUP key with a RESOURCE key, and the
            // collection is filled through its camel-case backing field.
            mapping.HasManyToMany(x => x.GrouvellaTos)
                .Table("RESOURCE_9002018_2C9002018_21")
                .ParentKeyColumn("BSDX_RESOURCE_GROUP")
                .ChildKeyColumn("RESOURCE")
                .Access.CamelCaseField();
        }

    }
}
