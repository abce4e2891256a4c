/*
 * A plain message for deleting a patient's alias. There is no alias id, so the alias is named only
 * by its text.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Deleting Alias")]
    public class RemoveAlias : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }
        
        public virtual string Alias { get; set; }
        
    }
}
