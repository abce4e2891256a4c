/*
 * Maps IncompleteChart onto a view in the BMW_BSF_VW schema and reports that view's name and
 * version through IViewDefinition. Providers load by a separate select keyed on INCOMPLETE_CHART,
 * and IsChartIncomplete is computed in SQL rather than stored.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class IncompleteChartOverride : IAutoMappingOverride<IncompleteChart>, IViewDefinition
    {
        public const string ViewName = "BDG_INCOMPLETE_CHART_VIEW";

        public string Name => ViewName;

        public Version Version => new Version(3,0,0);


        public void Override(AutoMapping<IncompleteChart> mapping)
        {
            mapping.Table(ViewName);
            mapping.Schema("BMW_BSF_VW");
            mapping.Map(x => x.HRN).Column("HRCN");

            mapping.Map(x => x.DischargeDate).CustomType<CacheDateTimeType>();

            mapping.HasMany(x => x.Providers)
                .KeyColumn("INCOMPLETE_CHART")
                .Access.CamelCaseField()
                .Fetch.Select();

            // NotFound.Ignore leaves Patient null when PATIENT points at no existing row, instead
            // of failing the load.
            mapping.References(x => x.Patient)
                    .Column("PATIENT")
                    .Fetch.Select()
                    .NotFound.Ignore();

            // Yields '1' when at least one provider row for this chart has neither a resolved nor
            // a deleted date, else '0'; e.g. one open and one resolved row count 1, giving '1'.
            mapping
                .Map(x => x.IsChartIncomplete)
                .Formula("(select case when count(*) > 0 then '1' else '0' end from bmw.PROVIDER_9009016_1C9009016_11 p where p.Incomplete_Chart = ROWID and p.Date_Resolved is null and p.Date_Deleted is null)")
                .CustomType<ZeroOneType>();

            // Properties ignored here get no column, so NHibernate neither reads nor writes them.
            mapping.IgnoreProperty(x => x.NumberOfDays);
            mapping.IgnoreProperty(x => x.ActiveDeficiencies);
            mapping.IgnoreProperty(x => x.Progress);
            mapping.IgnoreProperty(x => x.IsChartDelinquent);
            mapping.IgnoreProperty(x => x.DaysToDelinquent);
            mapping.IgnoreProperty(x => x.DaysToDelinquentGreaterThanZero);
        }
    }
}
