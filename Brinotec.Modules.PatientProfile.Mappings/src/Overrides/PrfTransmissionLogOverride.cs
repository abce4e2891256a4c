/*
 * Maps PrfTransmissionLog to PRF_HL7_TRANSMISSION_LOG, links each entry to its assignment history
 * and names the transmission and acknowledgement time columns.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Models;

    public class PrfTransmissionLogOverride : IAutoMappingOverride<PrfTransmissionLog>
    {
        public void Override(AutoMapping<PrfTransmissionLog> mapping)
        {

            mapping.Table("PRF_HL7_TRANSMISSION_LOG");
            // A PRF_ASSIGNMENT_HISTORY value with no matching row loads as a null
            // AssignmentHistory.
            mapping.References(x => x.AssignmentHistory).Column("PRF_ASSIGNMENT_HISTORY").NotFound.Ignore();
            mapping.Map(x => x.TransmissionDateTime).Column("TRANSMISSION_DATETIME");
            mapping.Map(x => x.AcknowledgementReceivedDateTime).Column("ACK_RECEIVED_DATETIME");
        }
    }
}
