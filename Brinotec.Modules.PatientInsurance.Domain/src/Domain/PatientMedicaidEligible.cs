/*
 * Tracks a patient's Medicaid coverage. The aggregate holds card, insured-person and plan details
 * and owns a list of dated PatientMedicaidEligibility rows. Callers add, change or remove rows
 * through the aggregate, which sets each row's MedicaidEligible back-link while the row is in the
 * list and clears it on removal. IsActive is computed only from those rows' end dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;


namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    /// <summary>
    /// A single Medicaid coverage row. StartDate is not nullable, so a row added without a start
    /// date keeps default(DateTime).
    /// </summary>
    public class PatientMedicaidEligibility : Entity<string>
    {
        public virtual string IEN { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual string CoverageType { get; set; }
        public virtual PatientMedicaidEligible MedicaidEligible { get; set; }
    }

    public class PatientMedicaidEligible : AggregateRoot<long>
    {
        public PatientMedicaidEligible()
        {
            // Starting with an empty list lets AddMedicaidEligiblity append and IsActive run on a
            // new aggregate.
            Eligibilities = new List<PatientMedicaidEligibility>();
        }

        public virtual Patient Patient { get; set; }
        public virtual Insurer Insurer { get; set; }
        public virtual string MedicaidNumber { get; set; }
        public virtual State State { get; set; }
        public virtual string MedicaidName { get; set; }
        public virtual string InsuredName { get; set; }
        public virtual Relationship RelationshipToInsured { get; set; }
        public virtual Sex SexOfInsured { get; set; }
        public virtual DateTime DateOfLastUpdate { get; set; }
        public virtual string RateCode { get; set; }
        public virtual Insurer Plan { get; set; }
        public virtual string PrimaryCareProvider { get; set; }
        public virtual bool CardOnFile { get; set; }
        public virtual DateTime? CardFilingDate { get; set; }
        public virtual EmployerGroupInsurance GroupInsurance { get; set; }
        public virtual DateTime? MedicaidDateOfBirth { get; set; }
        public virtual IList<PatientMedicaidEligibility> Eligibilities { get; set; }

        public virtual bool IsActive()
        {
            // Active when any row is open-ended or ends after now; no rows means false. Example: a
            // single row with EndDate null keeps the aggregate active indefinitely.
            return Eligibilities.Any(eligibility => !eligibility.EndDate.HasValue || eligibility.EndDate.Value.IsInFuture());
        }

        public virtual void ChangeMedicaidEligibility(string messageId, 
                                          string coverageType,
                                          DateTime? startDate,
                                          DateTime? endDate)
            {
                // Rows are matched by their Id against messageId.
                var eligibility = Eligibilities.FirstOrDefault(x => x.Id == messageId);
                
                eligibility.CoverageType = coverageType;
                // A null startDate keeps the row's existing start. endDate is assigned as given,
                // so passing null reopens the row with no end and makes IsActive true.
                if (startDate.HasValue)
                {
                    eligibility.StartDate = startDate.Value;
                }
                eligibility.EndDate = endDate;
            }

        public virtual void AddMedicaidEligiblity(string coverageType,
                                          DateTime? startDate,
                                          DateTime? endDate)
            {
                PatientMedicaidEligibility eligibility = new PatientMedicaidEligibility
                {
                    MedicaidEligible = this,
                    CoverageType = coverageType,
                    EndDate = endDate
                };
                // IEN is derived from the start date through ConvertToInternalDateString only when
                // a start date is given. Without one, IEN stays null and StartDate keeps
                // default(DateTime).
                if (startDate.HasValue)
                {
                    eligibility.IEN = startDate.Value.ConvertToInternalDateString();
                    eligibility.StartDate = startDate.Value;
                }
                Eligibilities.Add(eligibility);
            }

        public virtual void RemoveMedicaidEligibility(string messageId)
        {
            var eligibility = Eligibilities.FirstOrDefault(x => x.Id == messageId);
            // The back-link is cleared before the row leaves the list, so a removed row no longer
            // refers to this aggregate.
            eligibility.MedicaidEligible = null;
            Eligibilities.Remove(eligibility);
        }
    }
}
