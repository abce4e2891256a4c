/*
 * Binds EncounterConversionStatus to its encounter conversion status code table during
 * automapping, so each row's CODE becomes Id and its MEANING becomes Name on load.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class EncounterConversionStatusOverride : IAutoMappingOverride<EncounterConversionStatus>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<EncounterConversionStatus> mapping)
        {
            mapping.Table("APPOINTMENT_2C2_98_SOC_ENCOUNTER_CONVERSION_STATUS");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
