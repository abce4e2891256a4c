/*
 * Holds one workman's compensation injury: insurer, employer, group insurance, claim filing and
 * status, disability and return-to-work dates, and a case-closed date.
 * WorkmansCompensation.ChangeWorkmansCompensationInjury fills every field except DateCaseClosed,
 * which that method leaves unchanged.
 */
using System;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

using FluentDateTime;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class WorkmansCompensationInjuryEntry : AggregateRoot<string>
    {
	    public virtual WorkmansCompensation WorkmansCompensation { get; set; }
        public virtual DateTime? DateOfInjury { get; set; }
	    public virtual Insurer Insurer { get; set; }
	    public virtual DateTime? EffectiveDate { get; set; }
	    public virtual DateTime? ExpirationDate { get; set; }
	    public virtual Employer PatientsEmployer { get; set; }
	    public virtual EmployerGroupInsurance GroupInsurance { get; set; }
	    public virtual string PatientsAttorney { get; set; }
	    public virtual string TypeOfAccident { get; set; }
	    public virtual string DescOfInjury { get; set; }
	    public virtual string Notes { get; set; }
	    public virtual bool ClaimFiled { get; set; }
	    public virtual string ClaimNumber { get; set; }
	    public virtual ClaimStatus ClaimStatus { get; set; }
        public virtual DateTime? DateLastWorked { get; set; }
        public virtual DateTime? DisabilityStartDate { get; set; }
        public virtual DateTime? DisabilityEndDate { get; set; }
        public virtual DateTime? WorkReturnAuthDate { get; set; }
        public virtual DateTime? DateCaseClosed { get; set; }
	    public virtual string ContactInfo { get; set; }

        /// <summary>
        /// Returns true when ExpirationDate is null or IsInFuture finds it still ahead.
        /// DateCaseClosed and EffectiveDate are not consulted, so a case with a closing date but a
        /// future expiration still reports active.
        /// </summary>
        public virtual bool IsActive()
        {
            return ExpirationDate == null || ExpirationDate.Value.IsInFuture();
        }
    }
}
