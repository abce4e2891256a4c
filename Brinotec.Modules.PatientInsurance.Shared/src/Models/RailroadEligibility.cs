/*
 * Holds one railroad retirement eligibility period with its plan, its group coverage and the
 * beneficiary details recorded for that period.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// One railroad retirement eligibility period (ELIGIBILITY_9000005C9000005_11).
    /// </summary>
    public class RailroadEligibility : Model<string>
    {
        /// <summary>
        /// Same shape as the Medicare period, including a field named MedicareName; both ends are
        /// nullable.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string CoverageType { get; set; }

        public Insurer Plan { get; set; }

        public EmployerGroupInsurance GroupInsurance { get; set; }

        public Sex Gender { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public string IdNumber { get; set; }

        public string MedicareName { get; set; }

        public string PersonCode { get; set; }
    }
}
