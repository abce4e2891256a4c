/*
 * Maps DisplayIncrementsPerHour to a CODE/MEANING lookup table. The table sits under the
 * HOSPITAL_LOCATION prefix rather than the scheduling parameters prefix used by the sibling
 * lookups.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class DisplayIncrementsPerHourOverride : IAutoMappingOverride<DisplayIncrementsPerHour>
    {
        public void Override(AutoMapping<DisplayIncrementsPerHour> mapping)
        {
            // CODE supplies the Id and MEANING supplies the Name, the same pairing the other
            // lookup overrides use.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("HOSPITAL_LOCATION_SOC_DISPLAY_INCREMENTS_PER_HOUR");
        }
    }
}
