/*
 * Maps the PrfTransmissionLogStatus lookup to PRF_HL7_TRANSMISSION_LOG_SOC_STATUS, where the
 * identifier is held in CODE and the display name in MEANING.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Models;

    public class PrfTransmissionLogStatusOverride : IAutoMappingOverride<PrfTransmissionLogStatus>
    {
        public void Override(AutoMapping<PrfTransmissionLogStatus> mapping)
        {
            mapping.Table("PRF_HL7_TRANSMISSION_LOG_SOC_STATUS");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
