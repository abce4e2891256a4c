/*
 * Maps PatientMovementDisposition onto PATIENT_MOVEMENT_SOC_DISPOSITION using the same
 * code-and-meaning layout as the other lookup overrides.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class PatientMovementDispositionOverride : IAutoMappingOverride<PatientMovementDisposition>
    {
        public void Override(AutoMapping<PatientMovementDisposition> mapper)
        {
            mapper.Table("PATIENT_MOVEMENT_SOC_DISPOSITION");
            // The CODE column feeds both the identifier and Code, so the two hold the same value
            // for every loaded row; Name comes from MEANING.
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
