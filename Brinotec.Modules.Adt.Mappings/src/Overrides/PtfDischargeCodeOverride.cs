/*
 * Maps PtfDischargeCode onto MAS_MOVEMENT_TYPE_SOC_PTF_DISCHARGE_CODE as a code list: CODE
 * supplies both the identifier and Code, and MEANING supplies Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class PtfDischargeCodeOverride : IAutoMappingOverride<Shared.Models.PtfDischargeCode>
    {
        public void Override(AutoMapping<Shared.Models.PtfDischargeCode> mapper)
        {
            mapper.Table("MAS_MOVEMENT_TYPE_SOC_PTF_DISCHARGE_CODE");
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
