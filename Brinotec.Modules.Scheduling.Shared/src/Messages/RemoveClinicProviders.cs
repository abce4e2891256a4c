/*
 * A command message that removes from one clinic the providers listed, each given as a
 * RemoveClinicProvider entry.
 */
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Removing Providers from a Clinic")]
    public class RemoveClinicProviders
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public List<RemoveClinicProvider> ClinicProviders { get; set; }
    }
}
