using Brinotec.Common;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// Only the block id is sent. The clinic is not named in the message.
    /// </summary>
    [MessageDoc(@"For removing an existing Access Block from Clinic")]
    public class RemoveAccessBlock
        : IMessage
    {
        public string MessageId { get; set; }

        // Id of Access Block Which needs to be removed from Clinic.  
        // 
        public string AccessBlockId { get; set; }
    }
}
