/*
 * Maps MedicalCenterOutpatientOnly to the division's outpatient-only code table during
 * automapping, so each row's CODE loads as Id and its MEANING loads as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class MedicalCenterOutpatientOnlyOverride : IAutoMappingOverride<MedicalCenterOutpatientOnly>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<MedicalCenterOutpatientOnly> mapping)
        {
            mapping.Table("MEDICAL_CENTER_DIVISION_SOC_OUTPATIENT_ONLY");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
