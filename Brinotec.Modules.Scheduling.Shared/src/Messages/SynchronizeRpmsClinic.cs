/*
 * A command message that names a hospital location to synchronize.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    public class SynchronizeRpmsClinic
        : IMessage
    {
        public string MessageId { get; set; }

        public string HospitalLocationId { get; set; }
    }
}
