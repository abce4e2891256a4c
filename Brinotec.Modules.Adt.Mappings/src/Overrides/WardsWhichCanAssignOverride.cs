/*
 * Maps each row of the ward-to-bed join table as a WardsWhichCanAssign entity, holding the bed
 * value and the ward it refers to.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class WardsWhichCanAssignOverride : IAutoMappingOverride<WardsWhichCanAssign>
    {
        public void Override(AutoMapping<WardsWhichCanAssign> mapping)
        {
            mapping.Table("WARDS_WHICH_CAN_ASSIGN_405_4C405_41");

            mapping.Map(x => x.RoomBed).Column("ROOMBED");
            // A ward key with no matching row loads as null.
            mapping.References(x => x.Ward).Column("WARDS_WHICH_CAN_ASSIGN").NotFound.Ignore();
        }
    }
}
