/*
 * Binds MedicalCenterAddressLocationOnLetters to the division's address-location-on-letters code
 * table during automapping, mapping the CODE column to Id and the MEANING column to Name, so each
 * stored code loads into this entity.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class MedicalCenterAddressLocationOnLettersOverride : IAutoMappingOverride<MedicalCenterAddressLocationOnLetters>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<MedicalCenterAddressLocationOnLetters> mapping)
        {
            mapping.Table("MEDICAL_CENTER_DIVISION_SOC_ADDRESS_LOCATION_ON_LETTERS");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
