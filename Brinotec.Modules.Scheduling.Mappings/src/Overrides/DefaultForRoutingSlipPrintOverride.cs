/*
 * Customizes the automapped DefaultForRoutingSlipPrint entity to use a CODE/MEANING lookup table
 * under the scheduling parameters prefix.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class DefaultForRoutingSlipPrintOverride : IAutoMappingOverride<DefaultForRoutingSlipPrint>
    {
        public void Override(AutoMapping<DefaultForRoutingSlipPrint> mapping)
        {
            mapping.Table("GARRALIN_SCHEDULING_PARAMETERS_SOC_Default_For_Routing_Slip_Print");
            // Id is bound to CODE and Name to MEANING, replacing the column names the automapping
            // conventions would derive.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
