/*
 * Points automapping for ClinicServiceCategory at its visit service category code table, with CODE
 * as the identifier and MEANING as the Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ClinicServiceCategoryOverride : IAutoMappingOverride<ClinicServiceCategory>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<ClinicServiceCategory> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            // Table is set last here, unlike most sibling overrides, but each call sets a separate
            // part of the mapping, so the order does not matter.
            mapping.Table("CLINIC_SETUP_PARAMETERS_SOC_VISIT_SERVICE_CATEGORY");
        }
    }
}
