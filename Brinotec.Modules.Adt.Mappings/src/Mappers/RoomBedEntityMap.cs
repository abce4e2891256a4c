/*
 * Maps a room bed to the ROOMBED table with its description and two lazy child collections,
 * out-of-service periods and ward assignments. The child rows own the ROOMBED column that links
 * them to the bed.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class RoomBedEntityMap : ClassMap<RoomBedEntity>
    {
        public RoomBedEntityMap()
		{
			Table("ROOMBED");
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			Map(x => x.Name).Column("NAME");
			// ReadOnly means the mapping never writes CURRENTLY_OUTOFSERVICE, so setting the
			// property stores nothing.
			Map(x => x.CurrentlyOutOfService).Column("CURRENTLY_OUTOFSERVICE").ReadOnly();
			Map(x => x.BedPhone).Column("BED_PHONE").CustomType(typeof(NullStringType));
			References<RoomBedDescription>(x => x.Description).Column("DESCRIPTION").NotFound.Ignore();
			
			// Orphan delete removes a period's row once it is taken out of this bag.
			HasMany<OutOfServiceDateEntity>(x => x.OutOfServiceDates)
				.KeyColumn("ROOMBED")
				.Inverse()
				.Cascade.AllDeleteOrphan()
				.LazyLoad().AsBag();

			HasMany<WardsWhichCanAssignEntity>(x => x.Wards).KeyColumn("ROOMBED").Inverse().Cascade.AllDeleteOrphan().LazyLoad().AsBag();
		}
    }
}
