/*
 * Defines two data-only records. The first holds one assignment of a benefit coordinator case: who
 * assigned it, to whom and when, the case number, type, status and completion details. The second
 * logs one contact made under a prior authorization encounter, with its date, person, phone,
 * email, fax and notes.
 */
using System;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Domain;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class AssignedToBenefitCoord:AggregateRoot<string> 
    {

        public virtual BenefitCoordinatorCases BenefitCoordinatorCases { get; set; }
        public virtual DateTime DateAssigned { get; set; }
        public virtual Person AssignedTo { get; set; }
        public virtual string UserInitial { get; set; }
        public virtual Person AssignedBy { get; set; }
        public virtual string CaseNumber { get; set; }
        public virtual CaseType CaseType { get; set; }
        public virtual Status Status { get; set; }
        public virtual string CaseWorker { get; set; }
        public virtual Person CompletedBy { get; set; }
        /// <summary>
        /// Nullable, so an assignment can exist with no completion date.
        /// </summary>
        public virtual DateTime? DateCompleted { get; set; }
        public virtual string CaseReason { get; set; }
    }

    /// <summary>
    /// A contact log entry tied to a PriorAuthorizationEncounter, the same parent type that
    /// AdditionalDaysAuthorizedEntity uses.
    /// </summary>
    public class AuthorizationContactEntity:AggregateRoot<string>
    {
        public virtual PriorAuthorizationEncounter AuthorizationEncounter { get; set; }

        public virtual DateTime ContactDate { get; set; }
        public virtual string ContactPerson { get; set; }
        public virtual string ContactPhone { get; set; }
        public virtual string ContactEmail { get; set; }
        public virtual string ContactFax { get; set; }
        public virtual string ContactNotes { get; set; }
    }
}
