/*
 * A command message that makes one of a clinic's providers its default. It names the clinic, the
 * clinic-provider entry and the provider.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Setting the Default Provider of a Clinic")]
    public class SetDefaultClinicProvider
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public string ClinicProviderId { get; set; }

        public string ProviderId { get; set; }
    }
}
