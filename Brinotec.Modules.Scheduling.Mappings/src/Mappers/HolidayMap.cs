/*
 * Maps Holiday table rows to HolidayEntity, with a database-generated key and a name. The date is
 * stored in DATE_01 and converted through CacheDateType.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class HolidayMap : ClassMap<HolidayEntity>
    {
        public HolidayMap()
        {
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.Date).Column("DATE_01").CustomType(typeof(CacheDateType));
            Map(x => x.Name).Column("Name");
            Table("Holiday");
        }
    }
}
