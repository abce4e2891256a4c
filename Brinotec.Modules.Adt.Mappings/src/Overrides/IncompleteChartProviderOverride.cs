/*
 * Maps IncompleteChartProvider onto the provider table that the IncompleteChart formula counts;
 * both references tolerate dangling keys by leaving them null, and the two chart-state properties
 * stay unmapped.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class IncompleteChartProviderOverride : IAutoMappingOverride<IncompleteChartProvider>
    {
        public void Override(AutoMapping<IncompleteChartProvider> mapping)
        {
            mapping.Table("PROVIDER_9009016_1C9009016_11");
            mapping.References(x => x.ChartDeficiency).NotFound.Ignore();
            mapping.References(x => x.Provider).NotFound.Ignore();
            mapping.IgnoreProperty(x => x.IsChartActive);
            mapping.IgnoreProperty(x => x.IsChartComplete);
        }
    }
}
