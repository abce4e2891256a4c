/*
 * Maps IncompleteChartStatus onto a statistics view in the BMW_BSF_VW schema and reports the
 * view's name and version through IViewDefinition.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class IncompleteChartStatusOverride : IAutoMappingOverride<IncompleteChartStatus>, IViewDefinition
    {
        public const string ViewName = "BDG_INCOMPLETE_CHART_STATISTICS_VIEW";

        public string Name => ViewName;
        public Version Version => new Version(3, 0, 0);

        public void Override(AutoMapping<IncompleteChartStatus> mapping)
        {
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");
            // Each view row is identified by its MONTH_YEAR value read through CacheDateTimeType,
            // so rows sharing a value resolve to one entity within a session.
            mapping.Id(x => x.ID).Column("MONTH_YEAR").CustomType<CacheDateTimeType>();
            mapping.IgnoreProperty(x => x.NotCoded);
        }
    }
}
