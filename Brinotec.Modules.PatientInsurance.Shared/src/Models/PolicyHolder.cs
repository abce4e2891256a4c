/*
 * Holds one private policy holder: name, insurer, policy number, coverage type, group, address,
 * phone, employment and dates. Active is the only computed value.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A holder of a private insurance policy (POLICY_HOLDER).
    /// </summary>
    public class PolicyHolder : Model<long>
    {
        public string PolicyHolderName { get; set; }

        public Insurer InsuranceCompany { get; set; }

        public string PolicyNumber { get; set; }

        public CoverageType CoverageType { get; set; }

        public EmployerGroupInsurance Group { get; set; }

        public Sex Sex { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string Zip { get; set; }

        public string HolderPhoneNumber { get; set; }

        public HoldersEmploymentStatus EmploymentStatus { get; set; }

        public Employer Employer { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public string CardName { get; set; }

        /// <summary>
        /// Active until its expiration date has passed.
        /// </summary>
        public bool Active
        {
            // Reads the local clock on every call, including the time of day. Worked example: no
            // expiration date gives true; an expiration of yesterday gives false; one set to later
            // today gives true until that moment passes, and one exactly equal to now gives false.
            get { return !ExpirationDate.HasValue || ExpirationDate.Value > DateTime.Now; }
        }
    }
}
