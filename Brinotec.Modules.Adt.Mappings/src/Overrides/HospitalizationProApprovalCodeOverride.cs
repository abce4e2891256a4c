/*
 * Maps HospitalizationProApprovalCode onto V_HOSPITALIZATION_SOC_PRO_APPROVAL_CODE, reading CODE
 * for both the identifier and Code, MEANING for Name, and leaving Inactive unmapped.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class HospitalizationProApprovalCodeOverride : IAutoMappingOverride<HospitalizationProApprovalCode>
    {
        public void Override(AutoMapping<HospitalizationProApprovalCode> mapper)
        {
            mapper.Table("V_HOSPITALIZATION_SOC_PRO_APPROVAL_CODE");
            
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");

            // IgnoreProperty stops automapping from binding Inactive to any column, so it is never
            // loaded from this table.
            mapper.IgnoreProperty(x => x.Inactive);
        }
    }
}
