using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    /// <summary>
    /// A message for handling the updating of default patient registration parameters
    /// </summary>
    [MessageDoc("For Creating a new set of Default Registration Parameters")]
    public class SetDefaultRegistrationParameters : IMessage
    {
        /// <summary>
        /// This message does not implement IPatientMessage, so it has no patient and is keyed by
        /// location alone.
        /// </summary>
        public string MessageId {get;set;}
        public string LocationId { get; set; }
    }
}
