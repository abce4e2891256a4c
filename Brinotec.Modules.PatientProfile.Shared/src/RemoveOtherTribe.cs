using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    /// <summary>
    /// A message for handling the removal of a patient's other tribe
    /// </summary>
    [MessageDoc("For Removing an existing Other tribe")]
    public class RemoveOtherTribe : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }
        /// <summary>
        /// The only virtual member here, so a subclass can override how the tribe id is read or
        /// stored.
        /// </summary>
        public virtual string TribeId { get; set; }
    }
}
