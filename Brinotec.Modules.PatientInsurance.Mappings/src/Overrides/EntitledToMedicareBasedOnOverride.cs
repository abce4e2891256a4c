/*
 * Maps the EntitledToMedicareBasedOn lookup table: the CODE column is the key and the MEANING
 * column becomes Name, so each code reads back with its text.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class EntitledToMedicareBasedOnOverride : IAutoMappingOverride<EntitledToMedicareBasedOn>
    {
        public void Override(AutoMapping<EntitledToMedicareBasedOn> mapping)
        {
            mapping.Id(x => x.Id)
                .Column("CODE");

            mapping.Map(x => x.Name)
                .Column("MEANING");

            mapping.Table("MSP_PATIENT_SOC_ENTITLED_TO_MEDICARE_BASED_ON");
        }
    }
}
