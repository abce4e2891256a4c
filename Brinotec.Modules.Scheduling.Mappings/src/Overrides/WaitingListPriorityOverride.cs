/*
 * Points the automapped WaitingListPriority at its priority table. The identifier comes from CODE
 * and the name from MEANING, instead of the default column names.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class WaitingListPriorityOverride : IAutoMappingOverride<WaitingListPriority>
    {
        public void Override(AutoMapping<WaitingListPriority> mapping)
        { 
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("PATIENT_9009017_1C9009017_11_SOC_PRIORITY");
        }
    }
}
