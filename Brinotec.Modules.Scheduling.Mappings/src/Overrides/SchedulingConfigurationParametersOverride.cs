/*
 * Maps SchedulingConfigurationParameters onto BSDX_RESOURCE, adding a lazily loaded collection of
 * the users attached to the resource.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class SchedulingConfigurationParametersOverride : IAutoMappingOverride<SchedulingConfigurationParameters>
    {
        public void Override(AutoMapping<SchedulingConfigurationParameters> mapping)
        {
            mapping.References(x => x.ClinicParameters).Column("HOSPITAL_LOCATION");
            // The users' rows point back to this resource through RESOURCENAME, the same column
            // SchedulingResourceAccess maps as its Resource reference. Access goes through the
            // backing field.
            mapping.HasMany(x => x.ResourceUsers).LazyLoad().KeyColumn("RESOURCENAME").Access.CamelCaseField();
            mapping.Table("BSDX_RESOURCE");
        }
    }
}
