/*
 * Maps the out-of-service periods of a room bed. Start and return dates go through the Cache date
 * type, and the row key comes from a custom generator.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class OutOfServiceDateEntityMap : ClassMap<OutOfServiceDateEntity>
    {
        public OutOfServiceDateEntityMap()
		{
			Table("OUTOFSERVICE_DATE_405_4C405_42");
			// CompositeIncrementGenerator is given IEN as maxColumn and RoomBed as keyProperty, so
			// RoomBed should be set before the row is saved.
			Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(p => p.AddParam("maxColumn", "IEN").AddParam("keyProperty", "RoomBed"));
			Map(x => x.OutOfServiceDate).Column("OUTOFSERVICE_DATE").CustomType(typeof(CacheDateType));
			Map(x => x.Comment).Column("COMMENT").CustomType(typeof(NullStringType));
			Map(x => x.ReturnToServiceDate).Column("RETURN_TO_SERVICE_DATE").CustomType(typeof(CacheDateType));
			// RoomBedEntity's inverse OutOfServiceDates bag reads this same ROOMBED column, so
			// this reference is the side that writes it.
			References<RoomBedEntity>(x => x.RoomBed).Column("ROOMBED").NotFound.Ignore();
			References<MasOutOfService>(x => x.Reason).Column("REASON").NotFound.Ignore();
		}
    }
}
