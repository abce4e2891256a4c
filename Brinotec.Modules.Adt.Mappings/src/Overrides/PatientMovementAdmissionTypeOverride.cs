/*
 * Points PatientMovementAdmissionType at PATIENT_MOVEMENT_SOC_ADMISSION_TYPEUB04, a
 * code-and-meaning table.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class PatientMovementAdmissionTypeOverride : IAutoMappingOverride<PatientMovementAdmissionType>
    {
        public void Override(AutoMapping<PatientMovementAdmissionType> mapper)
        {
            mapper.Table("PATIENT_MOVEMENT_SOC_ADMISSION_TYPEUB04");
            // Id and Code share the CODE column, so the key doubles as the visible code, and
            // MEANING fills Name.
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }

}
