/*
 * Maps users from NEM_PERSON together with the resources they can reach through the
 * BSDX_RESOURCE_USER join table.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
	public class SchedulingUserMap : ClassMap<SchedulingUser>
	{
		public SchedulingUserMap()
		{
			Table("NEM_PERSON");
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			// SaveUpdate cascades saves to the resources but not deletes.
			HasManyToMany(x => x.AccessibleResources).Table("BSDX_RESOURCE_USER").ParentKeyColumn("USER_NAME").ChildKeyColumn("RESOURCENAME").Cascade.SaveUpdate().AsBag();

		}
	}
}
