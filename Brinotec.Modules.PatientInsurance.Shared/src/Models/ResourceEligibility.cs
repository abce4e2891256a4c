using System;
using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// One eligibility period of an alternate resource (AG_RESOURCE_ELIGIBILITY_VIEW).
    /// </summary>
    public class ResourceEligibility : Model<string>
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
