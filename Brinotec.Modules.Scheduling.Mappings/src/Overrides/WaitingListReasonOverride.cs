/*
 * Points the automapped WaitingListReason at WAITING_LIST_REASON and reads its Code property from
 * the TYPE column. Everything else follows the automapping defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class WaitingListReasonOverride : IAutoMappingOverride<WaitingListReason>
    {
        public void Override(AutoMapping<WaitingListReason> mapping)
        {
            mapping.Map(x => x.Code).Column("TYPE");
            mapping.Table("WAITING_LIST_REASON");
        }
    }
}
