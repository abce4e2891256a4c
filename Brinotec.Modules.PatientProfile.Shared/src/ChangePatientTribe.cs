using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    /// <summary>
    /// A message for handling the updating of patient tribe details
    /// </summary>
    [MessageDoc("For Modifying a Patient's Tribe")]
    public class ChangePatientTribe : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }
        /// <summary>
        /// Both quantum values are plain strings, so this message does no parsing or range check on
        /// them.
        /// </summary>
        public string IndianBloodQuantum { get; set; }
        public string TribeQuantum { get; set; }
        public string TribalEnrollmentNo { get; set; }
        public string TribeOfMembershipId { get; set; }
    }
}
