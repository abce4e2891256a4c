/*
 * Maps each row of the ward-to-room-bed link table as its own entity, so the table behind
 * WardLocationEntityMap's Beds collection can also be read and written row by row.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class WardsWhichCanAssignEntityMap : ClassMap<WardsWhichCanAssignEntity>
    {
        public WardsWhichCanAssignEntityMap()
        {
            Table(@"WARDS_WHICH_CAN_ASSIGN_405_4C405_41");
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m =>
            {
                m.AddParam("keyProperty", "RoomBed");
                m.AddParam("maxColumn", "IEN");
            });
            References(x => x.RoomBed).Column("ROOMBED").NotFound.Ignore();
            References(x => x.WardWhichCanAssign).Column("WARDS_WHICH_CAN_ASSIGN").NotFound.Ignore();
        }
    }
}
