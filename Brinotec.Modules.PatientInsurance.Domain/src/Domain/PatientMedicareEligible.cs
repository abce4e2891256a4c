/*
 * Tracks a patient's Medicare record and its dated coverage rows, and blocks edits to the record
 * while the patient has active railroad coverage. ChangePatientMedicare asks the IPatientInsurance
 * service about railroad status before doing anything. It then either updates the header fields,
 * logs a signature date and stamps Updated, or raises PatientHasActiveRailroad and changes
 * nothing. Coverage rows are added, changed and removed by id; the coverage type "D" keeps the
 * plan-specific fields, and any other value blanks them. IsActive is true while any row is
 * open-ended or ends in the future.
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
    /// <summary>
    /// One Medicare coverage row. Plan, GroupInsurance, PersonCode, DateOfBirth, IdNumber and
    /// MedicareName are filled only when CoverageType is "D".
    /// </summary>
    public class PatientMedicareEligibility : Entity<string>
    {
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual string CoverageType { get; set; }
        public virtual Insurer Plan { get; set; }
        public virtual string MedicareName { get; set; }
        public virtual string IdNumber { get; set; }
        public virtual string PersonCode { get; set; }
        public virtual Sex Gender { get; set; }
        public virtual DateTime? DateOfBirth { get; set; }
        public virtual EmployerGroupInsurance GroupInsurance { get; set; }
        public virtual PatientMedicareEligible MedicareEligible { get; set; }
    }
    public class PatientMedicareEligible : AggregateRoot<string>
    {
        public PatientMedicareEligible()
        {
            // Both lists start empty, so the Add method and the signature log in
            // ChangePatientMedicare can append straight away.
            MedicareEligiblities = new List<PatientMedicareEligibility>();
            SigObtained = new List<ImpMsgFormMcrSigObtained>();
        }


        public virtual Patient Patient { get; set; }
        public virtual Insurer Insurer { get; set; }
        public virtual string MedicareNumber { get; set; }
        public virtual MedicareSuffix Suffix { get; set; }
        public virtual DateTime? Updated { get; set; }
        public virtual MedicareBeneficiary Beneficiary { get; set; }
        public virtual string PrimaryCareProvider { get; set; }
        public virtual bool? CardOnFile { get; set; }
        public virtual DateTime? CardFilingDate { get; set; }
        public virtual string MedicareName { get; set; }
        public virtual DateTime? MedicareDateOfBirth { get; set; }
        public virtual IList<PatientMedicareEligibility> MedicareEligiblities { get; set; }
        /// <summary>
        /// Each signature date accepted by ChangePatientMedicare is appended here, and earlier
        /// entries are kept, so the list grows with every such update.
        /// </summary>
        public virtual IList<ImpMsgFormMcrSigObtained> SigObtained { get; set; }

        public virtual bool IsActive()
        {
            // Active when any row has no end date or ends after now; an empty list gives false.
            // Example: rows ending last year and next year give true.
            return MedicareEligiblities.Any(eligibility => !eligibility.EndDate.HasValue || eligibility.EndDate.Value.IsInFuture());
        }

        public virtual void AddMedicareEligiblity(Insurer plan,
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
                PatientMedicareEligibility eligibility = new PatientMedicareEligibility
                {
                    MedicareEligible = this
                };
                // The match is exact and case-sensitive: "D" copies the plan, group insurance,
                // person code, birth date, id number and name from the arguments, while "d", null
                // or any other code sets them all to null. Gender is copied in both branches.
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
                // Without a start date, the row keeps default(DateTime) as its StartDate. EndDate
                // is copied as given, including null.
                if (startDate.HasValue)
                {
                    eligibility.StartDate = startDate.Value;
                }
                eligibility.EndDate = endDate;
                MedicareEligiblities.Add(eligibility);
            }

        public virtual void RemoveMedicareEligibility(string messageId)
        {
            var eligibility = MedicareEligiblities.FirstOrDefault(x => x.Id == messageId);
            // The back-link is cleared before the row is taken out of the list.
            eligibility.MedicareEligible = null;
            MedicareEligiblities.Remove(eligibility);
        }

        /// <summary>
        /// Patient must be set, because its ID is passed to the railroad check. Arguments are
        /// applied only after that check passes.
        /// </summary>
        public virtual void ChangePatientMedicare(IPatientInsurance service, MedicareSuffix suffix, MedicareBeneficiary beneficiary, bool? cardCopyOnFile, DateTime? dateMedicareCcWasObtained, string medicareName, string medicareNumber, string primaryCareProvider, DateTime? medicareDateOfBirth, DateTime? mgrSignatureObtained)
            {
                // Blank input is normalised, so "" or "   " is stored as a null MedicareNumber
                // rather than as spaces.
                if (string.IsNullOrEmpty(medicareNumber) || string.IsNullOrWhiteSpace(medicareNumber))
                {
                    medicareNumber = null;
                }


                // The railroad check runs before any assignment, so an active railroad record
                // blocks the whole update and only the PatientHasActiveRailroad event is raised.
                if (!service.DoesPatientHaveActiveRailRoadResource(Patient.ID))
                {

                    Suffix = suffix;
                    Beneficiary = beneficiary;
                    CardOnFile = cardCopyOnFile;
                    // The filing date is kept only when CardOnFile is true. For example,
                    // cardCopyOnFile false or null with a supplied date still stores
                    // CardFilingDate as null.
                    CardFilingDate =  CardOnFile != null && (bool) CardOnFile ? dateMedicareCcWasObtained : null;
                    MedicareName = medicareName;
                    MedicareNumber = medicareNumber;
                    MedicareDateOfBirth = medicareDateOfBirth;
                    PrimaryCareProvider = primaryCareProvider;
                    // A nullable DateTime with no value returns an empty string from ToString, so
                    // a signature entry is added only when mgrSignatureObtained has a value.
                    if (!string.IsNullOrEmpty(mgrSignatureObtained.ToString()))
                    {
                        // The entry points to a new PatientMedicareEligible whose only set field
                        // is Id, equal to the patient's ID; it does not point to this instance.
                        var signatureObtained = new ImpMsgFormMcrSigObtained {
                            PatientMedicareEligible = new PatientMedicareEligible {Id = Patient.ID},
                            SigObtained = mgrSignatureObtained
                        };
                        SigObtained.Add(signatureObtained);
                    }

                    // Updated records the local time, and it is set only when the update goes
                    // through.
                    Updated = DateTime.Now;
                }
                else
                {
                    //fire domain event
                    DomainEvents.Raise(new PatientHasActiveRailroad());
                }
            }

        /// <summary>
        /// Applies the same "D" rule as AddMedicareEligiblity to an existing row found by
        /// messageId.
        /// </summary>
        public virtual void ChangeMedicareEligibility(string messageId, 
                                        Insurer plan, 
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
                                            var eligibility = MedicareEligiblities.FirstOrDefault(x => x.Id == messageId);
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
                                                // A null startDate keeps the existing start. EndDate
                                                // is overwritten as given, so null reopens the row
                                                // and makes IsActive true.
                                                if (startDate.HasValue)
                                                {
                                                    eligibility.StartDate = startDate.Value;
                                                }
                                                eligibility.EndDate = endDate;
                                        }
    }
}
