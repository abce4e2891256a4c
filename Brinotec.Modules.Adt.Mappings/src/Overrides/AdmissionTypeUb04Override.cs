/*
 * Maps AdmissionTypeUb04 onto a code/meaning lookup table, where the CODE column serves as the
 * identifier and MEANING supplies the display name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdmissionTypeUb04Override : IAutoMappingOverride<AdmissionTypeUb04>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdmissionTypeUb04> mapping)
        {
            mapping.Table("PATIENT_MOVEMENT_SOC_ADMISSION_TYPEUB04");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
