/*
 * Maps the MedicareSecondaryReason lookup onto a code/meaning table: Id from CODE, Name from
 * MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class MedicareSecondaryReasonOverride : IAutoMappingOverride<MedicareSecondaryReason>
    {
        public void Override(AutoMapping<MedicareSecondaryReason> mapping) {
            mapping.
                Id(x => x.Id).Column("CODE");
            mapping.
                Map(x => x.Name).Column("MEANING");
            // MspSurvey's MedicareSecondaryReason reference is loaded through the
            // MEDICARE_SECONDARY_REASON column.
            mapping.Table("MSP_PATIENT_SOC_MEDICARE_SECONDARY_REASON");
        }
    }
}
