/*
 * Maps CancellationReasonType onto CANCELLATION_REASONS_SOC_TYPE, taking its identifier from the
 * CODE column and its Name from MEANING, so loading by Id matches CODE values.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class CancellationReasonTypeOverride : IAutoMappingOverride<CancellationReasonType>
    {
        public void Override(AutoMapping<CancellationReasonType> mapping)
        {
            mapping.Table("CANCELLATION_REASONS_SOC_TYPE");

            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
