/*
 * Records one private insurance coverage held by a patient, with its insurer, policy holder,
 * policy and member identifiers and eligibility dates. It decides from the end date whether that
 * coverage is still active.
 */
using System;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

using FluentDateTime;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PrivateInsurer : AggregateRoot<string>
    {
        public virtual PatientPrivateInsurance PatientPrivateInsurance { get; set; }
        public virtual Insurer Insurer { get; set; }
        public virtual CoverageType CoverageType { get; set; }
        public virtual Relationship RelationshipToInsured { get; set; }
        public virtual DateTime EligibilityStartDate { get; set; }
        public virtual DateTime? EligibilityEndDate { get; set; }
        public virtual string InsuredName { get; set; }
        public virtual PolicyHolderEntity PolicyHolder { get; set; }
        public virtual string PrimaryCareProvider { get; set; }
        public virtual string PolicyNumber { get; set; }
        public virtual bool CardOnFile { get; set; }
        public virtual DateTime? CardFilingDate { get; set; }
        public virtual string MemberNumber { get; set; }
        public virtual string PersonCode { get; set; }

        /// <summary>
        /// Returns true when there is no end date or FluentDateTime's IsInFuture finds the end date
        /// still ahead, so an end date that has already passed makes the coverage inactive.
        /// EligibilityStartDate is not checked, so coverage that starts later still counts as
        /// active.
        /// </summary>
        public virtual bool IsActive()
        {
            return EligibilityEndDate == null || EligibilityEndDate.Value.IsInFuture();
        }
    }
}
