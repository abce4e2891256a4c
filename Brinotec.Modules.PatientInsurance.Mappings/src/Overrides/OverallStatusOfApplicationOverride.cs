/*
 * Maps the OverallStatusOfApplication lookup onto its code/meaning table, with CODE as the
 * identifier and MEANING as the display name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class OverallStatusOfApplicationOverride : IAutoMappingOverride<OverallStatusOfApplication>
    {
        public void Override(AutoMapping<OverallStatusOfApplication> mapping)
        {
            // Without this override, automapping would look for its default Id column, which this
            // table lacks.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("DATE_APPLICATION_OBTAINED_9000045C9000045_11_SOC_OVERALL_STATUS_OF_APPLICATION");
        }
    }
}
