/*
 * Maps chart deficiency entries to CHART_DEFICIENCY, and the database assigns RowId on insert.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
	public class ChartDeficiencyEntityMap : ClassMap<ChartDeficiencyEntity>
	{
		public ChartDeficiencyEntityMap()
		{
			Table("CHART_DEFICIENCY");

			Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
			Map(x => x.Name).Column("NAME");
			Map(x => x.Synonym).Column("SYNONYM");
			// A GROUPING value with no matching row loads as a null Grouping rather than making
			// the load fail.
			References(x => x.Grouping).Column("GROUPING").NotFound.Ignore();
			Map(x => x.Active).Column("ACTIVEINACTIVE").CustomType<ZeroOneType>();
		}
	}
}
