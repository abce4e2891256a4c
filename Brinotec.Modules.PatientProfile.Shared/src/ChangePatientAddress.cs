/*
 * Message replacing the patient's address and phones. It carries three street lines, city, state
 * id, zip code or a non-US postal code, work, residence and other phones, the current community,
 * Rx residence, community joining date and a location-of-home text.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Address")]
    public class ChangePatientAddress : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string StreetLine1 { get; set; }

        public string StreetLine2 { get; set; }

        public string StreetLine3 { get; set; }

        public string City { get; set; }

        public string StateId { get; set; }

        public string ZipCode { get; set; }

        public string NonUsPostalCode { get; set; }

        public string WorkPhone { get; set; }

        public string ResidencePhone { get; set; }

        public string OtherPhone { get; set; }

        public string CurrentCommunityId { get; set; }

        public string RxResidenceId { get; set; }

        /// <summary>
        /// This is the only non-string field, and it is not nullable, so an omitted joining date
        /// arrives as DateTime.MinValue.
        /// </summary>
        public DateTime CommunityJoiningDate { get; set; }

        public string LocationOfHome { get; set; }
    }
}
