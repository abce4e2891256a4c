/*
 * Records the status an application submission had on a given date. It is an Entity rather than an
 * aggregate root and is tied to its ApplicationSubmittedDate.
 */
using System;

using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class SubmissionStatusDate : Entity<string>
    {
        public virtual ApplicationSubmittedDate ApplicationSubmittedDate { get; set; }
        public virtual DateTime StatusDate { get; set; }
        public virtual ApplicationStatus Status { get; set; }
    }
}
