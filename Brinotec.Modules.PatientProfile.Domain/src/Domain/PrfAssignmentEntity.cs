/*
 * Assigns a local or national record flag to a patient, with owning and originating institutions,
 * an active status, a review date and a narrative. AssignPatientRecordFlag fills every field and
 * raises nothing. UpdatePatientRecordFlagAssignment changes only status, review date and
 * narrative, then raises PrfAssignmentChanged carrying this Id, the history comments and whether
 * the status was switched off or on.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Domain.Events;
using System;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PrfAssignmentEntity : AggregateRoot<long>
    {

        #region Object Properties 
        public virtual long Number { get; set; }
        public virtual Common.Models.Patient Patient { get; set; }
        public virtual PrfLocalFlagEntity LocalFlag { get; set; }
        public virtual PrfNationalFlagEntity NationFlag { get; set; }
        public virtual bool Status { get; set; }
        public virtual Institution OwnerSite { get; set; }
        public virtual Institution OriginatingSite { get; set; }
        public virtual DateTime? ReviewDate { get; set; }
        public virtual string AssignmentNarrative { get; set; }
        #endregion

        #region Members

        /// <summary>
        /// Stores all eight values as given, with no checks on them, and raises no event.
        /// </summary>
        public virtual void AssignPatientRecordFlag(Common.Models.Patient patient, PrfLocalFlagEntity localFlag, PrfNationalFlagEntity nationalFlag, bool status,
            Institution ownersite, Institution originatingSite, DateTime? reviewDate, string assignmentNarrative)
        {
            this.Patient = patient;
            LocalFlag = localFlag;
            NationFlag = nationalFlag;
            this.Status = status;
            OwnerSite = ownersite;
            OriginatingSite = originatingSite;
            ReviewDate = reviewDate;
            AssignmentNarrative = assignmentNarrative;
        }

        public virtual void UpdatePatientRecordFlagAssignment(bool status, DateTime? reviewDate, string assignmentNarrative, string historyComments)
        {
            // The transition is worked out before Status is overwritten, because the old value is
            // gone afterwards. Active to inactive (true, false) sets inactivate, inactive to
            // active (false, true) sets reactivate, and an unchanged status sets neither.
            var inactivate = false;
            var reactivate = false;
            if (this.Status && !status)
            {
                inactivate = true;
            }
            if (!this.Status & status)
            {
                reactivate = true;
            }
            this.Status = status;          
            ReviewDate = reviewDate;
            AssignmentNarrative = assignmentNarrative;

            // The event is raised on every call, even when the status did not change; in that case
            // both flags are false.
            DomainEvents.Raise(new PrfAssignmentChanged { PrfAssignmentId = this.Id, HistoryComments = historyComments, Inactivate = inactivate, Reactivate = reactivate });
        }
        #endregion


        public PrfAssignmentEntity()
        {
        }
    }
}
