/*
 * Maps Ub92BillType to a code/meaning lookup table whose CODE column serves as both Id and Code.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class Ub92BillTypeOverride : IAutoMappingOverride<Ub92BillType>
    {
        public void Override(AutoMapping<Ub92BillType> mapper)
        {
            mapper.Table("f3P_VISIT_TYPE_SOC_UB92_BILL_TYPE");
            mapper.Id(x => x.Id).Column("CODE");
            // Code reuses the id column, so it is excluded from inserts and updates. Otherwise
            // NHibernate would write CODE twice in one statement.
            mapper.Map(x => x.Code).Column("CODE").Not.Insert().Not.Update();
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
