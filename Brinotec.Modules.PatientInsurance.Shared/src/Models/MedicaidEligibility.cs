/*
 * Holds one Medicaid eligibility period. StartDate is not nullable and reads DateTime.MinValue if
 * it is never set, while EndDate may stay null.
 */
using System;
using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// One Medicaid eligibility period (ELIGIBILITY_DATES_9000004C9000004_11).
    /// </summary>
    public class MedicaidEligibility : Model<string>
    {
        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string CoverageType { get; set; }
    }
}
