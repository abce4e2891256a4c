/*
 * Holds one injury record under a third-party liability: insurer, policy and claim data, the
 * responsible party, the attorney, and the disability and return-to-work dates.
 * ThirdPartyLiability.ChangeDateOfThirdPartyInjury creates and fills these records. IsActive uses
 * the ending date to report whether the record still applies.
 */
using System;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

using FluentDateTime;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class ThirdPartyInjury: AggregateRoot<string>
    {
        public virtual ThirdPartyLiability ThirdPartyLiability { get; set; }
        public virtual DateTime? DateOfInjury { get; set; }
	    public virtual Insurer Insurer { get; set; }
	    public virtual string PolicyNumber { get; set; }
	    public virtual DateTime? EffectiveDate { get; set; }
	    public virtual DateTime? EndingDate { get; set; }
	    public virtual EmployerGroupInsurance GroupInsurance { get; set; }
	    public virtual string ResponsiblePartyName { get; set; }
	    public virtual string ResponsiblePartySsn { get; set; }
	    public virtual string PatientsAttorney { get; set; }
	    public virtual string CauseOfInjury { get; set; }
	    public virtual string DescriptionOfInjury { get; set; }
	    public virtual string Notes { get; set; }
	    public virtual string ClaimNumber { get; set; }
        public virtual DateTime? DateLastWorked { get; set; }
        public virtual DateTime? DisabilityStartDate { get; set; }
        public virtual DateTime? DisabilityEndDate { get; set; }
        public virtual DateTime? WorkReturnAuthDate { get; set; }
	    public virtual string ContactInfo { get; set; }

        /// <summary>
        /// Returns true when EndingDate is null or IsInFuture finds it still ahead. EffectiveDate
        /// is not consulted, so a record whose effective date lies in the future also counts as
        /// active.
        /// </summary>
        public virtual bool IsActive()
        {
            return EndingDate == null || EndingDate.Value.IsInFuture();
        }
    }
}
