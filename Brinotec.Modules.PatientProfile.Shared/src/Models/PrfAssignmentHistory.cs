using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A change made to a patient record flag assignment.
    /// </summary>
    public class PrfAssignmentHistory : Model<long>
    {
        public PrfAssignment Assignment { get; set; }

        public DateTime DateTime { get; set; }
    }
}
