/*
 * Maps the lodging reason type lookup onto LODGING_REASON_SOC_TYPE, where the CODE column is the
 * key and is also read into Code, and MEANING supplies Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class LodgingReasonTypeOverride:IAutoMappingOverride<LodgingReasonType>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<LodgingReasonType> mapper)
        {
            mapper.Table("LODGING_REASON_SOC_TYPE");
            mapper.Id(x => x.Id).Column("CODE");

            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
