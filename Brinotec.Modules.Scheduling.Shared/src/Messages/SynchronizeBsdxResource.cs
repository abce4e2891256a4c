/*
 * Message asking to synchronize the Bsdx resource for one hospital location.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    public class SynchronizeBsdxResource
         : IMessage
    {
        public string MessageId { get; set; }
        public string HospitalLocationId { get ; set; }
    }
}
