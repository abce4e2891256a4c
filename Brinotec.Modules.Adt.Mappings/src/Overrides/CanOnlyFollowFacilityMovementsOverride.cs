/*
 * Maps CanOnlyFollowFacilityMovements onto its table keyed by ROWID, with a single
 * CAN_ONLY_FOLLOW_MOVEMENTS value column; it matches CanOnlyFollowMasMovementsOverride except for
 * the table name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class CanOnlyFollowFacilityMovementsOverride : IAutoMappingOverride<CanOnlyFollowFacilityMovements>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<CanOnlyFollowFacilityMovements> mapper)
        {
            mapper.Table("CAN_ONLY_FOLLOW_MOVEMENTS_405_1C405_11");
            mapper.Id(x => x.ID).Column("ROWID");
            mapper.Map(x => x.CanOnlyFollowMovements).Column("CAN_ONLY_FOLLOW_MOVEMENTS");
        }
    }
}
