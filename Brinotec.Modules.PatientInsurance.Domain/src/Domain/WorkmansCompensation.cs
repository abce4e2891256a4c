/*
 * Groups a patient's workman's compensation injury entries and upserts them by id. It follows the
 * same pattern as ThirdPartyLiability but returns the entry it changed or added. The entry list
 * starts empty in the constructor and is recreated if it was set to null before a lookup. Each
 * entry written is linked back to this record, and the entry's own IsActive uses ExpirationDate to
 * decide whether it still applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class WorkmansCompensation : AggregateRoot<string>
    {
        public WorkmansCompensation()
        {
            WorkmansCompensationInjuryEntries = new List<WorkmansCompensationInjuryEntry>();
        }
        public virtual Patient Patient { get; set; }
        public virtual IList<WorkmansCompensationInjuryEntry> WorkmansCompensationInjuryEntries { get; set; }

        /// <summary>
        /// Upsert by entry Id. An id that matches nothing, or is null, appends a new entry. Every
        /// field passed in replaces the stored value, nulls included. DateCaseClosed is not touched
        /// here. Returns the entry changed or added.
        /// </summary>
        public virtual WorkmansCompensationInjuryEntry ChangeWorkmansCompensationInjury(string workmansCompId,
            Insurer insurer, Employer employer, EmployerGroupInsurance employerGroupInsurance, ClaimStatus claimStatus, bool claimFiled,
            string claimNumber, string contactInfo, DateTime? dateLastWorked, DateTime? dateOfInjury, string descOfInjury,
            DateTime? disabilityEndDate, DateTime? disabilityStartDate, DateTime? effectiveDate, DateTime? expirationDate,
            string notes, string patientsAttorney, string typeOfAccident, DateTime? workReturnAuthDate)
        {
            // Recreates a list that was set to null after construction, so the lookup below never
            // dereferences null. Any earlier reference to the list is simply replaced.
            if (WorkmansCompensationInjuryEntries == null)
            {
                WorkmansCompensationInjuryEntries = new List<WorkmansCompensationInjuryEntry>();
            }
            // Ids are compared with string ==, so matching is exact and ordinal. When several
            // entries share an id, only the first one is updated.
            var detail = WorkmansCompensationInjuryEntries.FirstOrDefault(x => x.Id == workmansCompId);
            if (detail == null)
            {
                detail = new WorkmansCompensationInjuryEntry();
                WorkmansCompensationInjuryEntries.Add(detail);
            }
            // The back-reference is set on found entries as well as new ones. claimFiled is a
            // plain bool, so unlike the nullable dates it is always written as true or false.
            detail.WorkmansCompensation = this;
            detail.PatientsEmployer = employer;
            detail.Insurer = insurer;
            detail.ClaimStatus = claimStatus;
            detail.GroupInsurance = employerGroupInsurance;
            detail.ClaimFiled = claimFiled;
            detail.ClaimNumber = claimNumber;
            detail.ContactInfo = contactInfo;
            detail.DateLastWorked = dateLastWorked;
            detail.DateOfInjury = dateOfInjury;
            detail.DescOfInjury = descOfInjury;
            detail.DisabilityEndDate = disabilityEndDate;
            detail.DisabilityStartDate = disabilityStartDate;
            detail.EffectiveDate = effectiveDate;
            detail.ExpirationDate = expirationDate;
            detail.Notes = notes;
            detail.PatientsAttorney = patientsAttorney;
            detail.TypeOfAccident = typeOfAccident;
            detail.WorkReturnAuthDate = workReturnAuthDate;
            return detail;
        }
    }
}
