/*
 * Maps HospitalizationAdmissionTypeUb92 as a code-and-meaning pair, with the CODE column serving
 * as both the id and Code.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class HospitalizationAdmissionTypeUb92Override : IAutoMappingOverride<HospitalizationAdmissionTypeUb92>
    {
        public void Override(AutoMapping<HospitalizationAdmissionTypeUb92> mapper)
        {
            mapper.Table(@"V_HOSPITALIZATION_SOC_ADMISSION_TYPEUB92");
            mapper.Id(x => x.Id).Column(@"CODE");
            mapper.Map(x => x.Code).Column(@"CODE");
            mapper.Map(x => x.Name).Column(@"MEANING");
            // Inactive has no column here, so NHibernate never loads or saves it; it keeps
            // whatever value the entity itself gives it.
            mapper.IgnoreProperty(x => x.Inactive);
        }
    }
}
