/*
 * Binds PrintRxProfiles to its clinic setup code table, reading CODE as the identifier and MEANING
 * as the Name property.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class PrintRxProfilesOverride : IAutoMappingOverride<PrintRxProfiles>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PrintRxProfiles> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("CLINIC_SETUP_PARAMETERS_SOC_PRINT_RX_PROFILES");
        }
    }
}
