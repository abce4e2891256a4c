/*
 * Maps scheduling resources from BSDX_RESOURCE, each tied to a clinic and owning access blocks and
 * resource users.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
	public class ResourceMap : ClassMap<Resource>
	{
		public ResourceMap()
		{
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			Map(x => x.Name).Column("NAME");
			Map(x => x.Inactive).Column("INACTIVE").CustomType<ZeroOneType>();
			Map(x => x.TimeScale).Column("TIME_SCALE");
			References(x => x.Clinic).Column("HOSPITAL_LOCATION");
			// Inverse leaves writing the key column to the child side, and an item removed from
			// the bag is deleted as an orphan.
			HasMany(x => x.AccessBlocks).KeyColumn("RESOURCE").Inverse().Cascade.AllDeleteOrphan().AsBag().LazyLoad();
			HasMany(x => x.ResourceUsers).KeyColumn("RESOURCENAME").Inverse().Cascade.AllDeleteOrphan().AsBag().LazyLoad();
			Table("BSDX_RESOURCE");
		}
	}
}
