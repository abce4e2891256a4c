/*
 * Holds a policy holder record for a patient's insurance as an aggregate root keyed by long. It
 * stores the insurer, policy number, coverage, employer group, the holder's sex, address, phone,
 * employment, and the policy and birth dates. ChangePolicyHolder replaces these values in one
 * call, and IsAddressComplete checks the stored address parts. All members are virtual, so
 * subclasses can override them.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    /// <summary>
    /// Insurance policy holder details for a patient's policy.
    /// </summary>
    public class PolicyHolderEntity : AggregateRoot<long>
    {
        public virtual string NameOfPolicyHolder { get; set; }

        public virtual Patient PatientPointer { get; set; }

        public virtual Insurer InsuranceCompany { get; set; }

        public virtual string PolicyNumber { get; set; }

        public virtual CoverageType CoverageType { get; set; }

        /// <summary>
        /// This is typed as an EmployerGroupInsurance object, not a string, even though its name
        /// suggests a plain group name.
        /// </summary>
        public virtual EmployerGroupInsurance GroupName { get; set; }

        public virtual Sex PolicyHoldersSex { get; set; }

        public virtual string HoldersAddressStreet { get; set; }

        public virtual string HoldersAddressCity { get; set; }

        public virtual State HoldersAddressState { get; set; }

        public virtual string HoldersAddressZip { get; set; }

        public virtual string HoldersTelephoneNumber { get; set; }

        public virtual EmploymentStatus HoldersEmploymentStatus { get; set; }

        public virtual Employer Employer { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so until a value is assigned it holds
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public virtual DateTime EffectiveDate { get; set; }

        /// <summary>
        /// This is nullable, so it is the only date here that can be left empty.
        /// </summary>
        public virtual DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Like EffectiveDate, this holds DateTime.MinValue until a value is given.
        /// </summary>
        public virtual DateTime DateOfBirth { get; set; }

        public virtual string CardName { get; set; }

        /// <summary>
        /// Overwrites every field, including with nulls. A null effective date or date of birth
        /// keeps the previous value.
        /// </summary>
        public virtual void ChangePolicyHolder(string name, 
                                Patient patient, 
                                Insurer insurer, 
                                string policyNumber, 
                                CoverageType coverageType, 
                                EmployerGroupInsurance group, 
                                Sex sex, 
                                string street, 
                                string city, 
                                State state, 
                                string zip, 
                                string phoneNumber, 
                                EmploymentStatus status, 
                                Employer employer, 
                                DateTime? effectiveDate, 
                                DateTime? expirationDate, 
                                DateTime? dateOfBirth, 
                                string cardName)
            {
                // These assignments run without any checks, so whatever the caller passes,
                // including an empty policy number, is stored unchanged.
                NameOfPolicyHolder = name;
                PatientPointer = patient;
                InsuranceCompany = insurer;
                PolicyNumber = policyNumber;
                CoverageType = coverageType;
                GroupName = group;
                PolicyHoldersSex = sex;
                HoldersAddressStreet = street;
                HoldersAddressCity = city;
                HoldersAddressState = state;
                HoldersAddressZip = zip;
                HoldersTelephoneNumber = phoneNumber;
                HoldersEmploymentStatus = status;
                Employer = employer;

                // The guard is needed because the property cannot hold null. If a new entity only
                // ever receives null here, it stays at DateTime.MinValue.
                if (effectiveDate.HasValue)
                {
                    EffectiveDate = effectiveDate.Value;
                }
                // This is assigned without a guard, so passing null clears an expiration date that
                // was set earlier.
                ExpirationDate = expirationDate;
                if (dateOfBirth.HasValue)
                {
                    DateOfBirth = dateOfBirth.Value;
                }
                CardName = cardName;
            }

        /// <summary>
        /// True when every address part is present: street, city, zip and state.
        /// </summary>
        public virtual bool IsAddressComplete()
        {
            // Whitespace-only text such as "  " counts as missing. The state is only tested
            // against null, so any non-null State value passes.
            return (!string.IsNullOrWhiteSpace(HoldersAddressStreet)
                    && !string.IsNullOrWhiteSpace(HoldersAddressCity)
                    && !string.IsNullOrWhiteSpace(HoldersAddressZip)
                    && HoldersAddressState != null);
        }

    }
}
