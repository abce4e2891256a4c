/*
 * Message asking for a Prf flag to be assigned to the patient. It carries two nullable flag ids,
 * one local and one national, plus the owner and originating sites, the status, review date,
 * narrative, history comments and approver.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Assigning a Patient Record Flag")]
    public class AddPrfAssignment : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public long? LocalFlagId { get; set; }

        public long? NationalFlagId { get; set; }

        /// <summary>
        /// The site ids are plain longs, so an omitted one arrives as 0.
        /// </summary>
        public long OwnerSiteId { get; set; }

        public long OriginatingSiteId { get; set; }

        public bool Status { get; set; }

        public DateTime? ReviewDate { get; set; }

        public string AssignmentNarrative { get; set; }

        public string HistoryComments { get; set; }

        public string ApproverId { get; set; }
    }
}
