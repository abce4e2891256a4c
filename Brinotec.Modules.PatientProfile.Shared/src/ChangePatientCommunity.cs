/*
 * A plain message for changing a patient's community. It carries the current community id and its
 * joining date; the id is a string here, though RegisterPatient holds its community id as a long.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Community")]
    public class ChangePatientCommunity : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string CurrentCommunityId { get; set; }

        public DateTime CommunityJoiningDate { get; set; }
    }
}
