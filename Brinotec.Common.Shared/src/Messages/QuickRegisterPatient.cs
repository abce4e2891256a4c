/*
 * A message carrying the fewest details needed to register a patient. DateOfBirth is a
 * non-nullable DateTime, so a message that never sets it carries DateTime.MinValue.
 * AutoGenerateHrn sits beside HealthRecordNumber as a flag.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Common.Messages
{
    [MessageDoc("For Registering a new Patient with the fewest details")]
    public class QuickRegisterPatient : IMessage
    {
        public string MessageId { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleInitial { get; set; }

        public string Suffix { get; set; }

        public string SocialSecurityNumber { get; set; }

        public string ReasonForNoSsnId { get; set; }

        public string GenderId { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string DivisionId { get; set; }

        public string HealthRecordNumber { get; set; }

        public bool AutoGenerateHrn { get; set; }
    }
}
