/*
 * Groups a patient's third-party injury records and offers one method that either updates an
 * existing record or appends a new one. The list starts empty in the constructor and is recreated
 * if it was set to null, so the upsert never runs on a missing list. Every record the method
 * touches is pointed back at this liability.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class ThirdPartyLiability : AggregateRoot<string>
    {
        public ThirdPartyLiability()
        {
            DateOfThirdPartyInjuries = new List<ThirdPartyInjury>();
        }
        public virtual Patient Patient { get; set; }
        public virtual IList<ThirdPartyInjury> DateOfThirdPartyInjuries { get; set; }

        /// <summary>
        /// Looks for the record whose Id equals thirdPartyLiabilityId; that argument is compared
        /// with each injury's Id, not with this liability's Id. With no match a new
        /// ThirdPartyInjury is appended, so an unknown id adds a record rather than failing. Every
        /// field is then overwritten, nulls included. A null id matches the first record whose Id
        /// is null, if there is one. Nothing is returned, so a caller that needs the new record
        /// must find it in DateOfThirdPartyInjuries.
        /// </summary>
        public virtual void ChangeDateOfThirdPartyInjury(string thirdPartyLiabilityId, DateTime? dateOfInjury, Insurer insurer, string policyNumber,
            DateTime? effectiveDate, DateTime? endingDate, EmployerGroupInsurance groupInsurance, string responsiblePartyName,
            string responsiblePartySsn, string patientsAttorney, string causeOfInjury, string descriptionOfInjury, string notes,
            string claimNumber, DateTime? dateLastWorked, DateTime? disabilityStartDate, DateTime? disabilityEndDate,
            DateTime? workReturnAuthDate, string contactInfo)
        {
            if (DateOfThirdPartyInjuries == null)
            {
                DateOfThirdPartyInjuries = new List<ThirdPartyInjury>();
            }
            var detail = DateOfThirdPartyInjuries.FirstOrDefault(x => x.Id == thirdPartyLiabilityId);
            if (detail == null)
            {
                detail = new ThirdPartyInjury();
                DateOfThirdPartyInjuries.Add(detail);
            }
            detail.ThirdPartyLiability = this;
            detail.CauseOfInjury = causeOfInjury;
            detail.ClaimNumber = claimNumber;
            detail.ContactInfo = contactInfo;
            detail.DateLastWorked = dateLastWorked;
            detail.DateOfInjury = dateOfInjury;
            detail.DescriptionOfInjury = descriptionOfInjury;
            detail.DisabilityEndDate = disabilityEndDate;
            detail.DisabilityStartDate = disabilityStartDate;
            detail.EffectiveDate = effectiveDate;
            detail.EndingDate = endingDate;
            detail.GroupInsurance = groupInsurance;
            detail.Insurer = insurer;
            detail.Notes = notes;
            detail.PatientsAttorney = patientsAttorney;
            detail.PolicyNumber = policyNumber;
            detail.ResponsiblePartyName = responsiblePartyName;
            detail.ResponsiblePartySsn = responsiblePartySsn;
            detail.WorkReturnAuthDate = workReturnAuthDate;
        }
    }
}
