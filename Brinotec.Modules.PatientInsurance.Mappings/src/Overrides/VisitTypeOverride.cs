/*
 * Maps VisitType to its table, with ROWID as the identifier, name and number columns, and a
 * bill-type reference.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class VisitTypeOverride : IAutoMappingOverride<VisitType>
    {
        public void Override(AutoMapping<VisitType> mapper)
        {
            mapper.Table("f3p_VISIT_TYPE");
            mapper.Id(x => x.ID).Column("ROWID");
            mapper.Map(x => x.Name).Column("NAME");
            mapper.Map(x => x.Number).Column("NUMBER");
            // UB92_BILL_TYPE holds a Ub92BillType id, which is its CODE. An unknown code loads as
            // null.
            mapper.References(x => x.Ub92BillType).Column("UB92_BILL_TYPE").NotFound.Ignore();
        }
    }
}
