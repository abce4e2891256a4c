/*
 * A command message that removes from one clinic the users listed, each given as a
 * RemoveClinicUser entry.
 */
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Removing Users from a Clinic")]
    public class RemoveClinicUsers
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public List<RemoveClinicUser> ClinicUsers { get; set; }
    }
}
