/*
 * Points the automapped DischargeStatus entity at the PATIENT_STATUS_CODE_NUBC table; its id and
 * other columns stay as the automapping conventions produce them.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class DischargeStatusOverride : IAutoMappingOverride<DischargeStatus>
    {
        public void Override(AutoMapping<DischargeStatus> mapping)
        {
            mapping.Table("PATIENT_STATUS_CODE_NUBC");
        }
    }
}
