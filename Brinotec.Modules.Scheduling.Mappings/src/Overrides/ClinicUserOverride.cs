/*
 * Maps ClinicUser onto PREFERRED_CLINIC_9002019_1C9002019_11 keyed by RowId. The clinic and user
 * are held as plain id values from PREFERRED_CLINIC and BSDX_USER_PREFERRED_CLINIC rather than as
 * entity references.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.Scheduling.Models;

    public class ClinicUserOverride : IAutoMappingOverride<ClinicUser>
    {
        public void Override(AutoMapping<ClinicUser> mapping)
        {
            mapping.Id(x => x.ID).Column("RowId");
            mapping.Map(x => x.ResourceId).Column("PREFERRED_CLINIC");
            mapping.Map(x => x.UserId).Column("BSDX_USER_PREFERRED_CLINIC");

            mapping.Table("PREFERRED_CLINIC_9002019_1C9002019_11");
        }
    }
}
