/*
 * Describes one guarantor entry, the party paying for a patient's care, together with the dated
 * eligibility windows that say when it applies. The entry owns its PatientGuarantorEligibility
 * list, and the add and remove methods keep each child's GuarantorEntry back-reference in step
 * with its membership in the list. GetGuarantorType and IsActive compute their answers from the
 * current links and dates rather than from stored flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientGuarantorEntry : AggregateRoot<string>
    {
        public PatientGuarantorEntry()
        {
            // Starting with an empty list lets the eligibility methods and IsActive run on a new
            // entry without null checks.
            GuarantorEligibilities = new List<PatientGuarantorEligibility>();
        }
        
        public virtual IList<PatientGuarantorEligibility> GuarantorEligibilities { get; set; }
        
        public virtual PatientGuarantor Guarantor { get; set; }

        public virtual string ReferenceNumber { get; set; }

        public virtual string PoNumber { get; set; }

        public virtual DateTime DateOfBirth { get; set; }

        public virtual Sex Gender { get; set; } 

        public virtual Relationship Relation { get; set; }

        public virtual Employer Employer { get; set; }

        public virtual InsurerGuarantor Insurer{ get; set; }

        public virtual Patient Patient { get; set; }

        /// <summary>
        /// The precedence is fixed: an employer wins over an insurer, and with neither set the
        /// patient is the guarantor. An entry with both Employer and Insurer set reports Employer.
        /// </summary>
        public virtual GuarantorType GetGuarantorType()
        {
            if (Employer != null)
                return GuarantorType.Employer;
            
            if (Insurer != null)
                return GuarantorType.Insurer;
            
            return GuarantorType.Patient;
        }

        /// <summary>
        /// An id with no match is ignored. Both dates are replaced exactly as given, so passing
        /// null clears a date that was set before.
        /// </summary>
        public virtual void ChangeGuarantorEligibility(string eligibilityId, 
                                          DateTime? startDate,
                                          DateTime? endDate)
        {
            var eligibility = GuarantorEligibilities.FirstOrDefault(x => x.Id == eligibilityId);
            if (eligibility != null)
            {
                eligibility.StartDate = startDate;
                eligibility.EndDate = endDate;    
            }
            
        }

        public virtual void AddGuarantorEligiblity(DateTime? startDate,
                                          DateTime? endDate)
        {
            PatientGuarantorEligibility eligibility = new PatientGuarantorEligibility
            {
                GuarantorEntry = this,
                StartDate = startDate,
                EndDate = endDate
            };
            
            GuarantorEligibilities.Add(eligibility);
        }

        public virtual void RemoveGuarantorEligibility(string eligibilityId)
        {
            var eligibility = GuarantorEligibilities.FirstOrDefault(x => x.Id == eligibilityId);
            if (eligibility != null)
            {
                // The back-reference is cleared before removal, so the detached eligibility no
                // longer points at this entry.
                eligibility.GuarantorEntry = null;
                GuarantorEligibilities.Remove(eligibility);    
            }
        }

        /// <summary>
        /// True when at least one window has no end date or ends after the current time; an empty
        /// list gives false. Example: one window that ended yesterday and one ending next month
        /// gives true.
        /// </summary>
        public virtual bool IsActive()
        {
            return GuarantorEligibilities.Any(eligibility => !eligibility.EndDate.HasValue || eligibility.EndDate.Value.IsInFuture());
        }

    }
}
