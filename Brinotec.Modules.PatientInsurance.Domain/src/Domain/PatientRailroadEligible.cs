/*
 * Tracks a patient's railroad coverage record and its dated coverage rows, and blocks edits to the
 * record while the patient has active Medicare. ChangePatientRailroad asks the IPatientInsurance
 * service about Medicare status first. It then either overwrites the header fields or raises
 * PatientHasActiveMedicare and changes nothing. Rows in RailroadEligiblities are added, changed
 * and removed by id under the same coverage-type rule as Medicare rows: "D" keeps the
 * plan-specific fields, and any other value nulls them. IsActive depends only on the rows' end
 * dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientInsurance.Domain.Events;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientRailroadEligible : AggregateRoot<string>
    {
        public PatientRailroadEligible()
        {
            // Starting with an empty list lets AddRailroadEligiblity append and IsActive run on a
            // new aggregate.
            RailroadEligiblities = new List<PatientRailroadEligibility>();
        }
        public virtual Patient Patient { get; set; }
        public virtual Insurer Insurer { get; set; }
        public virtual string Number { get; set;}
        public virtual RailroadPrefix Prefix { get; set; }
        public virtual DateTime? Updated { get; set; }
        public virtual RailroadBeneficiary Beneficiary { get; set; }
        public virtual DateTime? SigMessageObtained { get; set; }
        public virtual string PrimaryCareProvider { get; set; }
        public virtual bool? CardOnFile { get; set; }
        public virtual DateTime? CardFilingDate { get; set; }
        public virtual string RailroadName { get; set; }
        public virtual DateTime? RailroadDateOfBirth { get; set; }
        public virtual IList<PatientRailroadEligibility> RailroadEligiblities { get; set; }

        public virtual bool IsActive()
        {
            // Active when any row is open-ended or ends after now; no rows gives false. Example: a
            // single row whose EndDate is yesterday gives false.
            return RailroadEligiblities.Any(eligibility => !eligibility.EndDate.HasValue || eligibility.EndDate.Value.IsInFuture());
        }

        public virtual void AddRailroadEligiblity(Insurer plan,
                                          EmployerGroupInsurance groupInsurance,
                                          Sex gender,
                                          string coverageType,
                                          DateTime? dateOfBirth,
                                          DateTime? startDate,
                                          DateTime? endDate,
                                          string idNumber,
                                          string medicareName,
                                          string personCode)
            {
                // The new row is linked back to this aggregate before its fields are filled.
                PatientRailroadEligibility eligibility = new PatientRailroadEligibility
                {
                    RailroadEligible = this
                };
                // Only the exact, case-sensitive string "D" keeps plan, group insurance, person
                // code, birth date, id number and name; any other code, including "d" or null,
                // stores null for them. Gender is copied either way, and the name goes into the
                // row's MedicareName field.
                if (coverageType == "D")
                {
                    eligibility.GroupInsurance = groupInsurance;
                    eligibility.Gender = gender;
                    eligibility.Plan = plan;
                    eligibility.PersonCode = personCode;
                    eligibility.DateOfBirth = dateOfBirth;
                    eligibility.IdNumber = idNumber;
                    eligibility.MedicareName = medicareName;
                }
                else
                {
                    eligibility.GroupInsurance = null;
                    eligibility.Gender = gender;
                    eligibility.Plan = null;
                    eligibility.PersonCode = null;
                    eligibility.DateOfBirth = null;
                    eligibility.IdNumber = null;
                    eligibility.MedicareName = null;
                }
                eligibility.CoverageType = coverageType;
                // Without a start date, the row keeps default(DateTime) as its StartDate, and
                // EndDate is copied as given.
                if (startDate.HasValue)
                {
                    eligibility.StartDate = startDate.Value;
                }
                eligibility.EndDate = endDate;
                RailroadEligiblities.Add(eligibility);
            }

        public virtual void RemoveRailroadEligibility(string messageId)
        {
            var eligibility = RailroadEligiblities.FirstOrDefault(x => x.Id == messageId);
            // The back-link is cleared before the row leaves the list.
            eligibility.RailroadEligible = null;
            RailroadEligiblities.Remove(eligibility);
        }

        /// <summary>
        /// Patient must be set, because its ID is passed to the Medicare check. No field changes
        /// before that check passes.
        /// </summary>
        public virtual void ChangePatientRailroad(IPatientInsurance service, RailroadPrefix prefix, RailroadBeneficiary beneficiary, bool? cardCopyOnFile, DateTime? dateRailroadCcWasObtained, string railroadName, string railroadNumber, string primaryCareProvider, DateTime? railroadDateOfBirth)
            {
                // Empty or whitespace-only input, such as "  ", is stored as a null Number.
                if (string.IsNullOrEmpty(railroadNumber) || string.IsNullOrWhiteSpace(railroadNumber))
                {
                    railroadNumber = null;
                }

                // An active Medicare record blocks the whole update, and only the
                // PatientHasActiveMedicare event is raised.
                if (!service.DoesPatientHaveActiveMedicareResource(Patient.ID))
                {

                    Prefix = prefix;
                    Beneficiary = beneficiary;
                    CardOnFile = cardCopyOnFile;
                    // The filing date survives only when CardOnFile is true. False or null stores
                    // null even if dateRailroadCcWasObtained was supplied.
                    CardFilingDate = CardOnFile != null && (bool) CardOnFile ? dateRailroadCcWasObtained : null;
                    RailroadName = railroadName;
                    Number = railroadNumber;
                    RailroadDateOfBirth = railroadDateOfBirth;
                    PrimaryCareProvider = primaryCareProvider;
                }
                else
                {
                    //fire domain event
                    DomainEvents.Raise(new PatientHasActiveMedicare());
                }
            }
        /// <summary>
        /// Updates an existing row found by messageId, applying the same "D" rule and date handling
        /// as AddRailroadEligiblity.
        /// </summary>
        public virtual void ChangeRailroadEligibility(string messageId, Insurer plan, EmployerGroupInsurance groupInsurance, Sex gender, string coverageType, DateTime? dateOfBirth, DateTime? startDate, DateTime? endDate, string idNumber, string medicareName, string personCode)
        {
            var eligibility = RailroadEligiblities.FirstOrDefault(x => x.Id == messageId);

            if (coverageType == "D")
            {
                eligibility.GroupInsurance = groupInsurance;
                eligibility.Gender = gender;
                eligibility.Plan = plan;
                eligibility.PersonCode = personCode;
                eligibility.DateOfBirth = dateOfBirth;
                eligibility.IdNumber = idNumber;
                eligibility.MedicareName = medicareName;
            }
            else
            {
                eligibility.GroupInsurance = null;
                eligibility.Gender = gender;
                eligibility.Plan = null;
                eligibility.PersonCode = null;
                eligibility.DateOfBirth = null;
                eligibility.IdNumber = null;
                eligibility.MedicareName = null;
            }
            eligibility.CoverageType = coverageType;
            // A null startDate keeps the existing start, while a null endDate clears the end and
            // makes the row count as active.
            if (startDate.HasValue)
            {
                eligibility.StartDate = startDate.Value;
            }
            eligibility.EndDate = endDate;
        }
    }
}
