/*
 * Holds one dated advance directive entry, keyed by a string id, tying it to its
 * PatientAdvanceDirective with a reason and an eligibility type.
 */
using System;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// One advance directive of a patient.
    /// </summary>
    public class AdvanceDirectiveEntry : Entity<string>
    {
        public virtual PatientAdvanceDirective AdvanceDirective { get; set; }

        public virtual DateTime DateOfEntry { get; set; }

        /// <summary>
        /// Nullable, so an entry can leave the directive unanswered as well as true or false.
        /// </summary>
        public virtual bool? Directive { get; set; }

        public virtual string Reason { get; set; }

        public virtual EligibilityModifiers Type { get; set; }
    }
}
