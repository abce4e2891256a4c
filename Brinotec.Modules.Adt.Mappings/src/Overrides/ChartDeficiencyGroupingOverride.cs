/*
 * Maps ChartDeficiencyGrouping onto a code/meaning lookup table, with CODE feeding both the
 * identifier and Code.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class ChartDeficiencyGroupingOverride : IAutoMappingOverride<ChartDeficiencyGrouping>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<ChartDeficiencyGrouping> mapper)
        {
            mapper.Table("CHART_DEFICIENCY_SOC_GROUPING");
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
            // Inactive is left out of the mapping, so NHibernate neither reads it from nor writes
            // it to the table.
            mapper.IgnoreProperty(x => x.Inactive);
        }
    }
}
