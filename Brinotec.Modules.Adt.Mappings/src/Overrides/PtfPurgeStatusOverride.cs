/*
 * Maps PtfPurgeStatus onto PATIENT_MOVEMENT_SOC_PTF_PURGE_STATUS like the other code lists: CODE
 * supplies both the identifier and Code, MEANING supplies Name, and PatientMovement reaches it
 * through PTF_PURGE_STATUS.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class PtfPurgeStatusOverride : IAutoMappingOverride<Shared.Models.PtfPurgeStatus>
    {
        public void Override(AutoMapping<Shared.Models.PtfPurgeStatus> mapper)
        {
            mapper.Table("PATIENT_MOVEMENT_SOC_PTF_PURGE_STATUS");
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
