/*
 * Message replacing the emergency contact of the patient named by PatientId. It carries a name,
 * relationship id, three street lines, city, state id, zip code and two phone numbers, the same
 * fields as ChangeNextOfKin.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Emergency Contact")]
    public class ChangeEmergencyContactForPatient : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string Name { get; set; }

        public string RelationShipId { get; set; }

        public string StreetAddressLine1 { get; set; }

        public string StreetAddressLine2 { get; set; }

        public string StreetAddressLine3 { get; set; }

        public string City { get; set; }

        public string StateId { get; set; }

        public string ZipCode { get; set; }

        public string PhoneNumber { get; set; }

        public string WorkPhone { get; set; }
    }
}
