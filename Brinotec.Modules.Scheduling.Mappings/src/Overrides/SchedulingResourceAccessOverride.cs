/*
 * Maps SchedulingResourceAccess onto BSDX_RESOURCE_USER, the table ResourceUserModel also maps.
 * Each row grants one user four permission flags on one resource.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class SchedulingResourceAccessOverride : IAutoMappingOverride<SchedulingResourceAccess>
    {
        public void Override(AutoMapping<SchedulingResourceAccess> mapping)
        {
            // Each flag is converted through ZeroOneType, matching the conversion in
            // ResourceUserModelOverride.
            mapping.Map(x => x.CanModifySchedule).Column("MODIFY_SCHEDULE").CustomType(typeof(ZeroOneType));
            mapping.Map(x => x.CanOverbook).Column("OVERBOOK").CustomType(typeof(ZeroOneType));
            mapping.Map(x => x.MasterOverbook).Column("MASTEROVERBOOK").CustomType(typeof(ZeroOneType));
            mapping.Map(x => x.CanModifyAppointments).Column("MODIFY_APPOINTMENTS").CustomType(typeof(ZeroOneType));
            // USERNAME is kept as a raw value here, so loading an access row does not fetch the
            // user.
            mapping.Map(x => x.UserId).Column("USERNAME");
            // Unlike most references in these mappings, this one has no NotFound.Ignore, so
            // NHibernate's default handling applies when RESOURCENAME matches no resource.
            mapping.References(x => x.Resource).Column("RESOURCENAME");
            mapping.Table("BSDX_RESOURCE_USER");
        }
    }
}
