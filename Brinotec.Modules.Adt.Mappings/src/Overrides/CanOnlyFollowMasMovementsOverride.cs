/*
 * Maps CanOnlyFollowMasMovements onto its table keyed by ROWID and exposes the
 * CAN_ONLY_FOLLOW_MOVEMENTS column; it matches CanOnlyFollowFacilityMovementsOverride except for
 * the table name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class CanOnlyFollowMasMovementsOverride : IAutoMappingOverride<CanOnlyFollowMasMovements>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<CanOnlyFollowMasMovements> mapper)
        {
            mapper.Table("CAN_ONLY_FOLLOW_MOVEMENTS_405_2C405_21");
            mapper.Id(x => x.ID).Column("ROWID");
            mapper.Map(x => x.CanOnlyFollowMovements).Column("CAN_ONLY_FOLLOW_MOVEMENTS");
        }
    }
}
