/*
 * Holds the benefit coordinator assignments for one patient and keeps them in
 * AssignedToBenefitCoords. AddAssignedToBenefitCoord builds a new assignment and returns it.
 * ChangeAssignedToBenefitCoord edits an existing assignment that it looks up by Id. Both methods
 * create the list first if it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class BenefitCoordinatorCases : AggregateRoot<long>
    {
        public BenefitCoordinatorCases()
        {
            AssignedToBenefitCoords = new List<AssignedToBenefitCoord>();
        }

        public virtual BenefitCoordinatorPatient Patient { get; [UsedImplicitly] set; }

        public virtual IList<AssignedToBenefitCoord> AssignedToBenefitCoords { get; set; }

        public virtual void ChangeAssignedToBenefitCoord(
            string Id,
            string caseWorker,
            Status caseStatus,
            Person completedBy,
            DateTime? dateCompleted,
            string caseReason,
            string caseNumber)
        {
            if (this.AssignedToBenefitCoords == null)
            {
                this.AssignedToBenefitCoords = new List<AssignedToBenefitCoord>();
            }

            // The Id parameter hides the aggregate's own Id property, so this compares each
            // assignment's Id with the value passed in, not with this case's Id.
            var assignedToBenefitCoord =
                this.AssignedToBenefitCoords.FirstOrDefault(x => x.Id == Id);

            // An unknown Id is ignored without an error, and nothing changes.
            if (assignedToBenefitCoord == null)
            {
                
                return;
            }
            // Only these six fields are overwritten. AssignedBy, AssignedTo, CaseType,
            // DateAssigned and UserInitial keep the values they had when the assignment was added.
            assignedToBenefitCoord.CaseWorker = caseWorker;
            assignedToBenefitCoord.Status = caseStatus;
            assignedToBenefitCoord.CompletedBy = completedBy;
            assignedToBenefitCoord.DateCompleted = dateCompleted;
            assignedToBenefitCoord.CaseReason = caseReason;
            assignedToBenefitCoord.CaseNumber = caseNumber;
        }

        public virtual AssignedToBenefitCoord AddAssignedToBenefitCoord(
            string caseWorker,
            string caseReason,
            Person assignedBy,
            Person assignedTo,
            Person completedBy,
            CaseType caseType,
            Status status,
            string caseNumber,
            DateTime dateAssigned,
            DateTime? dateCompleted)
        {
            if (AssignedToBenefitCoords == null)
            {
                AssignedToBenefitCoords = new List<AssignedToBenefitCoord>();
            }

            // UserInitial is copied from the assigning person's Initial and is null when
            // assignedBy is null. The new entry points back to this case and is returned after it
            // is appended.
            var assignedToBenefitCoord = new AssignedToBenefitCoord
            {
                BenefitCoordinatorCases = this,
                AssignedBy = assignedBy,
                AssignedTo = assignedTo,
                CaseNumber = caseNumber,
                CaseWorker = caseWorker,
                CaseReason = caseReason,
                CaseType = caseType,
                CompletedBy = completedBy,
                DateAssigned = dateAssigned,
                DateCompleted = dateCompleted,
                Status = status,
                UserInitial = assignedBy?.Initial
            };
            AssignedToBenefitCoords.Add(assignedToBenefitCoord);

            return assignedToBenefitCoord;
        }
    }
}
