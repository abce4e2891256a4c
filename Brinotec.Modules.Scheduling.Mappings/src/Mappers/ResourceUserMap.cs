/*
 * Maps one user's flags on one resource from BSDX_RESOURCE_USER, the rows held by the
 * ResourceUsers collection in ResourceMap.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
	public class ResourceUserMap : ClassMap<ResourceUser>
	{
		public ResourceUserMap()
		{
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			Map(x => x.MasterOverbook).Column("MASTEROVERBOOK").CustomType<ZeroOneType>();
			Map(x => x.Overbook).Column("OVERBOOK").CustomType<ZeroOneType>();
			Map(x => x.ModifySchedule).Column("MODIFY_SCHEDULE").CustomType<ZeroOneType>();
			Map(x => x.ModifyAppointments).Column("MODIFY_APPOINTMENTS").CustomType<ZeroOneType>();
			References(x => x.User).Column("USERNAME").Fetch.Select();
			// RESOURCENAME is also the key column of the inverse ResourceUsers bag in ResourceMap,
			// so this reference decides which resource's collection the row appears in.
			References(x => x.Resource).Column("RESOURCENAME");
			Table("BSDX_RESOURCE_USER");
		}
	}
}
