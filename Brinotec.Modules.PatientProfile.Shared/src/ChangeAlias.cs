/*
 * A plain message for editing a patient's alias. It has no alias id, so the alias being replaced
 * is named only by its text in OldAlias, beside the new text in Alias.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Editing Alias")]
    public class ChangeAlias : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }

        public virtual string Alias { get; set; }
        public virtual string OldAlias { get; set; }

    }
}
