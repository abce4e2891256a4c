/*
 * A command message that creates the scheduling resource of the clinic named by ClinicId.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Creating the Scheduling Resource of a Clinic")]
    public class CreateClinicResource
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }
    }
}
