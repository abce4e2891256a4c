using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    /// <summary>
    /// A message for handling the updating of patient restricted health info (RHI)
    /// </summary>
    [MessageDoc("For Modifying Patient's Restricted Health Info")]
    public class ChangeRestrictedHealthInformation : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }
        public string StatusId { get; set; }
        public string EnteredById { get; set; }
        public string Rhi { get; set; }
        /// <summary>
        /// Non-nullable, so a missing approval date arrives as DateTime.MinValue, unlike the
        /// nullable dates in other messages.
        /// </summary>
        public DateTime ApprovedDate { get; set; }
        public string ApprovingOfficial { get; set; }
    }
}
