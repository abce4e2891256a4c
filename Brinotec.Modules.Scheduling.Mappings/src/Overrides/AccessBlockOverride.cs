/*
 * Maps AccessBlock onto the BSDX_ACCESS_BLOCK table with a read-only second-level cache,
 * converting its start and end times through CacheDateTimeType and resolving AccessType as a
 * many-to-one reference read from ACCESS_TYPE.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.Scheduling.Models;

    public class AccessBlockOverride : IAutoMappingOverride<AccessBlock>
    {
        public void Override(AutoMapping<AccessBlock> mapping)
        {
            // Read-only cache usage means NHibernate refuses to update AccessBlock rows held in
            // the second-level cache.
            mapping.Cache.ReadOnly();

            mapping.IgnoreProperty(x => x.DayOfWeek);	//calculated property

            mapping.Map(x => x.Resource).Column("RESOURCE");
            mapping.Map(x => x.StartTime).Column("STARTTIME").CustomType(typeof(CacheDateTimeType));
            mapping.Map(x => x.EndTime).Column("ENDTIME").CustomType(typeof(CacheDateTimeType));
            mapping.References(x => x.AccessType).Column("ACCESS_TYPE");

            mapping.Table("BSDX_ACCESS_BLOCK");
        }
    }
}
