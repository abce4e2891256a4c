/*
 * Maps ResourceUserModel onto BSDX_RESOURCE_USER, the table SchedulingResourceAccess also maps.
 * This class exposes four permission flags and resolves USERNAME to a full User entity.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ResourceUserModelOverride : IAutoMappingOverride<ResourceUserModel>
    {
        public void Override(AutoMapping<ResourceUserModel> mapping)
        {
            // All four permission flags are stored in their own columns and converted through
            // ZeroOneType.
            mapping.Map(x => x.CanModifySchedule).Column("MODIFY_SCHEDULE").CustomType(typeof(ZeroOneType));
            mapping.Map(x => x.CanOverbook).Column("OVERBOOK").CustomType(typeof(ZeroOneType));
            mapping.Map(x => x.MasterOverbook).Column("MASTEROVERBOOK").CustomType(typeof(ZeroOneType));
            mapping.Map(x => x.CanModifyAppointments).Column("MODIFY_APPOINTMENTS").CustomType(typeof(ZeroOneType));
            // SchedulingResourceAccess maps this same USERNAME column as a plain UserId value.
            // Here it becomes a reference, and NotFound.Ignore leaves User null when no user row
            // matches.
            mapping.References(x => x.User).Column("USERNAME").NotFound.Ignore();
            mapping.Table("BSDX_RESOURCE_USER");
        }
    }
}
