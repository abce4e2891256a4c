/*
 * Maps SchedulingResource onto BSDX_RESOURCE. It links the resource to its hospital location and
 * to its groups through a join table. Two other entities map this same table.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ScheduingResourceOverride : IAutoMappingOverride<SchedulingResource>
    {
        public void Override(AutoMapping<SchedulingResource> mapping)
        {
            mapping.References(x => x.HospitalLocation).Column("HOSPITAL_LOCATION");
            mapping.Map(x => x.TimeScale).Column("TIME_SCALE");
            // CombinedId is not persisted.
            mapping.IgnoreProperty(x => x.CombinedId);
            mapping.Table("BSDX_RESOURCE");
            // The join table links the two sides: RESOURCE holds this resource's key and
            // BSDX_RESOURCE_GROUP holds the group's key. Groups load lazily on first access and
            // are read and written through the camel-case backing field rather than the property.
            mapping.HasManyToMany(x => x.SchedulingResourceGroups).LazyLoad().Table("RESOURCE_9002018_2C9002018_21").ParentKeyColumn("RESOURCE").ChildKeyColumn("BSDX_RESOURCE_GROUP").Access.CamelCaseField();
        }
    }
}
