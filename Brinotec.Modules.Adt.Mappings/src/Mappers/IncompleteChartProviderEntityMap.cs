/*
 * Maps IncompleteChartProviderEntity, the child rows of the Providers bag on
 * IncompleteChartEntity. Its id comes from CompositeIncrementGenerator, configured with the
 * owning-chart property and the IEN column, not from an identity column. Links to the chart,
 * provider and deficiency load as null when their keys have no row, and the three dates go through
 * CacheDateType.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    /// <summary>
    ///     The incomplete chart provider entity map.
    /// </summary>
    public class IncompleteChartProviderEntityMap : ClassMap<IncompleteChartProviderEntity>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="IncompleteChartProviderEntityMap" /> class.
        /// </summary>
        public IncompleteChartProviderEntityMap()
        {
            Table("PROVIDER_9009016_1C9009016_11");

            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m => m.AddParam("keyProperty", "IncompleteChart").AddParam("maxColumn", "IEN"));

            // This reference uses the same column as the parent map's KeyColumn. It and the
            // parent's Providers bag therefore describe one link.
            References(x => x.IncompleteChart).Column("INCOMPLETE_CHART").NotFound.Ignore();
            References(x => x.Provider).Column("PROVIDER").NotFound.Ignore();
            References(x => x.ChartDeficiency).Column("CHART_DEFICIENCY").NotFound.Ignore();
            Map(x => x.DateResolved).Column("DATE_RESOLVED").CustomType<CacheDateType>();
            Map(x => x.DateDelinquent).Column("DATE_DELINQUENT").CustomType<CacheDateType>();
            Map(x => x.DateDeleted).Column("DATE_DELETED").CustomType<CacheDateType>();
            Map(x => x.DeleteReason).Column("DELETE_REASON");
            Map(x => x.Comments).Column("COMMENTS");
        }
    }
}
