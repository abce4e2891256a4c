/*
 * A plain message for changing an existing assignment, found by its numeric PrfAssignmentId. It
 * carries a status flag, an optional review date, and narrative and history text.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    public class ChangePrfAssignment : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }
        public long PrfAssignmentId { get; set; }
        public bool Status { get; set; }
        public DateTime? ReviewDate { get; set; }
        public string AssignmentNarrative { get; set; }
        public string HistoryComments { get; set; }
    }
}
