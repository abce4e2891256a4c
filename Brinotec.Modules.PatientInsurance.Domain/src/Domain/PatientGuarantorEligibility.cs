/*
 * One dated eligibility window for a guarantor entry; a null EndDate counts as active in
 * PatientGuarantorEntry.IsActive.
 */
using System;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientGuarantorEligibility : AggregateRoot<string>
    {
        public virtual PatientGuarantorEntry GuarantorEntry { get; set; }

        public virtual DateTime? StartDate { get; set; }

        public virtual DateTime? EndDate { get; set; }
    }
}
