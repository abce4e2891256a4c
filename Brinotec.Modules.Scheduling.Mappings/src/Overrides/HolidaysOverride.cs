/*
 * Adjusts the automapped Holiday entity: it sets the table, the storage of its date, and leaves
 * Status out of persistence.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class HolidaysOverride : IAutoMappingOverride<Holiday>
    {
        public void Override(AutoMapping<Holiday> mapping)
        {
            // DateTime is read from and written to DATE_01, with conversion between the column
            // value and the property handled by CacheDateType.
            mapping.Map(x => x.DateTime).Column("DATE_01").CustomType(typeof(CacheDateType));
            // Status has no column, so its value is never loaded from or saved to HOLIDAY.
            mapping.IgnoreProperty(x => x.Status);
            mapping.Table("HOLIDAY");
        }
    }
}
