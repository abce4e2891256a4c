/*
 * Maps DaySurgery to the DAY_SURGERY table with a lazily loaded collection of DaySurgeryDatetime
 * rows, joined on their DAY_SURGERY column and set through a camelCase backing field.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class DaySurgeryOverride : IAutoMappingOverride<DaySurgery>
    {
        public void Override(AutoMapping<DaySurgery> mapper)
        {
            mapper.Table("DAY_SURGERY");
            mapper.Id(x => x.ID).Column("ROWID");
            mapper.HasMany(x => x.DaySurgeryDatetimes).KeyColumn("DAY_SURGERY").Access.CamelCaseField().LazyLoad();
        }
    }
}
