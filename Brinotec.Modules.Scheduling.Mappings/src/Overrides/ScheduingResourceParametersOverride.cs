/*
 * Maps SchedulingResourceParameters onto BSDX_RESOURCE as a reduced view of the resource row,
 * pointing at clinic parameters instead of the hospital location.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ScheduingResourceParametersOverride : IAutoMappingOverride<SchedulingResourceParameters>
    {
        public void Override(AutoMapping<SchedulingResourceParameters> mapping)
        {
            // Version and CombinedId have no columns, so neither is loaded or saved.
            mapping.IgnoreProperty(x => x.Version);
            mapping.IgnoreProperty(x => x.CombinedId);
            // HOSPITAL_LOCATION is the same column SchedulingResource uses for its
            // HospitalLocation reference.
            mapping.References(x => x.ClinicParameters).Column("HOSPITAL_LOCATION");
            mapping.Map(x => x.TimeScale).Column("TIME_SCALE");
            mapping.Table("BSDX_RESOURCE");
        }
    }
}
