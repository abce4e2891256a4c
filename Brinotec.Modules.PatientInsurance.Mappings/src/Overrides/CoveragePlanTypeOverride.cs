/*
 * Maps CoveragePlanType to the COVERAGE_TYPE_SOC_PLAN_TYPE table. The CODE column serves as both
 * the identifier and the Code property, and MEANING supplies the name.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.PatientInsurance.Models;

    public class CoveragePlanTypeOverride : IAutoMappingOverride<CoveragePlanType>
    {
        public void Override(AutoMapping<CoveragePlanType> mapper)
        {
            mapper.Table("COVERAGE_TYPE_SOC_PLAN_TYPE");
            
            mapper.Id(x => x.Id).Column("CODE");

            // Code shares CODE with Id, so it is excluded from inserts and updates; otherwise
            // NHibernate would write that column twice.
            mapper.Map(x => x.Code).Column("CODE").Not.Insert().Not.Update();

            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
