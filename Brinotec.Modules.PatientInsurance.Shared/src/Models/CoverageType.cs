/*
 * Describes a type of coverage an insurer offers, with its plan type, whether it supplements
 * Medicare, and an optional date from which it is inactive.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A type of coverage an insurer offers (COVERAGE_TYPE).
    /// </summary>
    public class CoverageType : Model<long>
    {
        public string Name { get; set; }

        public Insurer Insurer { get; set; }

        public bool SupplementalToMedicare { get; set; }

        public DateTime? InactiveDate { get; set; }

        public CoveragePlanType PlanType { get; set; }
    }
}
