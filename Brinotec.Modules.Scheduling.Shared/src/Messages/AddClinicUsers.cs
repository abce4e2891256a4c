/*
 * Request to add or change the users of one clinic, given as a list of AddClinicUser entries.
 */
using System.Collections.Generic;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Adding or Changing Users of a Clinic")]
    public class AddClinicUsers
        : IMessage
    {
        public string MessageId { get; set; }

        public string ClinicId { get; set; }

        public List<AddClinicUser> ClinicUsers { get; set; }
    }
}
