using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    /// <summary>
    /// Maps RxBillingStatus onto a code/meaning lookup table, with CODE as the identifier and
    /// MEANING as Name.
    /// </summary>
    public class RxBillingStatusOverride : IAutoMappingOverride<RxBillingStatus>
    {
        public void Override(AutoMapping<RxBillingStatus> mapping)
        {
            mapping.Table("INSURER_SOC_RX_BILLING_STATUS");

            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
