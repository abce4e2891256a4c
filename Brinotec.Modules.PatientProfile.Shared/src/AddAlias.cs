/*
 * Message asking for an alias to be added to the patient named by PatientId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Adding Alias")]
    public class AddAlias : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string Alias { get; set; }
    }
}
