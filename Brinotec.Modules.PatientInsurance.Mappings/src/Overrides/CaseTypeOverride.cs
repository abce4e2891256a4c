/*
 * Maps the CaseType lookup onto a code/meaning table, with CODE as the identifier and MEANING as
 * the display name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class CaseTypeOverride : IAutoMappingOverride<CaseType>
    {
        public void Override(AutoMapping<CaseType> mapping)
        {
            // The key comes from CODE instead of the automapped default Id column.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("ASSIGNED_TO_BENEFIT_COORD_9000044C9000044_11_SOC_CASE_TYPE");
        }
    }
}
