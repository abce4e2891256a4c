/*
 * Maps rows of BSDX_ACCESS_BLOCK to AccessBlockEntity. The database generates the key, and the
 * start and end times are converted through CacheDateTimeType.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class AccessBlockEntityMap : ClassMap<AccessBlockEntity>
    {
        public AccessBlockEntityMap()
        {
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.StartTime).Column("STARTTIME").CustomType(typeof(CacheDateTimeType));
            Map(x => x.EndTime).Column("ENDTIME").CustomType(typeof(CacheDateTimeType));
            Map(x => x.Slots).Column("SLOTS");
            // NotFound.Ignore leaves AccessType or Resource null when the referenced row is
            // missing, so the load does not fail. Cascade.None keeps a saved block from saving its
            // access type.
            References(x => x.AccessType).Column("ACCESS_TYPE").Cascade.None().NotFound.Ignore();
            References(x => x.Resource).Column("RESOURCE").NotFound.Ignore();
            Table("BSDX_ACCESS_BLOCK");
        }
    }
}
