using System;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The date a patient assigned his benefits (ASSIGN_BENEFITS_OBTAINED_DATE).
    /// </summary>
    public class AssignmentOfBenefits : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime AssignBenefitsObtainedDate { get; set; }
    }
}
