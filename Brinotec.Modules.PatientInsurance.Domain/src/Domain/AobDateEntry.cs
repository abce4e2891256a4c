/*
 * Records for one insured patient the date assign-benefits was obtained, plus an optional expiry
 * date that may be left null.
 */
using System;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class AobDateEntry: AggregateRoot<string>
    {
        public virtual InsuredPatient Patient { get; set; }
        public virtual DateTime AssignBenefitsObtainedDate { get; set; }
        public virtual DateTime? AssignBenefitsExpiredDate { get; set; }

    }

}
