/*
 * Maps RoomBedDescription onto the ROOMBED_DESCRIPTION table when FluentNHibernate's automapper
 * applies this override, changing only table and column names.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class RoomBedDescriptionOverride : IAutoMappingOverride<RoomBedDescription>
    {
        public void Override(AutoMapping<RoomBedDescription> mapping)
        {
            mapping.Table("ROOMBED_DESCRIPTION");
            // Code takes its value from the table's RowId column.
            mapping.Map(x => x.Code).Column("RowId");
            mapping.Map(x => x.Name).Column("NAME");
        }
    }
}
