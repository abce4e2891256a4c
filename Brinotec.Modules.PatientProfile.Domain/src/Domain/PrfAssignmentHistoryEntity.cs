/*
 * Logs one action taken on a flag assignment, with who entered and approved it, comments and a
 * timestamp. AddAssignmentHistory fills a new entry and stamps the current local time.
 * UpdateAssignmentHistory later edits only the action and comments, leaving the timestamp and
 * people untouched.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PrfAssignmentHistoryEntity : AggregateRoot<long>
    {

        #region Object Properties

        public virtual long Number { get; set; }
        public virtual PrfAssignmentEntity PrfAssignment { get; set; }
        public virtual DateTime DateTime { get; set; }
        public virtual PrfAssignmentHistoryAction Action { get; set; }
        public virtual Person EnteredBy { get; set; }
        public virtual Person ApprovedBy { get; set; }
        public virtual string HistoryComments { get; set; }

        #endregion

        #region Members

        public virtual void AddAssignmentHistory(PrfAssignmentEntity prfAssignment, PrfAssignmentHistoryAction action, Person enteredBy, Person approvedBy, string comments)
        {
            PrfAssignment = prfAssignment;
            // DateTime.Now gives the machine's local time, not UTC.
            DateTime = DateTime.Now;
            Action = action;
            EnteredBy = enteredBy;
            ApprovedBy = approvedBy;
            HistoryComments = comments;
        }

        public virtual void UpdateAssignmentHistory(PrfAssignmentHistoryAction action, string historyComments)
        {
            // A null action keeps the stored one, but the comments are always replaced, even with
            // null.
            if (action != null)
            {
                Action = action;
            }
            HistoryComments = historyComments;
        }
        #endregion

        public PrfAssignmentHistoryEntity()
        {
        }
    }
}
