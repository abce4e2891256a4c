/*
 * Maps a waiting list from WAITING_LIST, linked to one clinic or ward, flagged inactive through
 * ZeroOneType, and owning its items.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
	public class ResourceWaitingListMap : ClassMap<ResourceWaitingList>
	{
		public ResourceWaitingListMap()
		{
			Table("WAITING_LIST");
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			References(x => x.ClinicOrWard).Column("CLINIC_OR_WARD");
			Map(x => x.Inactive).Column("INACTIVE").CustomType<ZeroOneType>();
			// Items load on first access and are deleted when removed from the bag.
			HasMany(x => x.WaitingListItems).KeyColumn("WAITING_LIST").Inverse().Cascade.AllDeleteOrphan().AsBag().LazyLoad();
		}
	}
}
