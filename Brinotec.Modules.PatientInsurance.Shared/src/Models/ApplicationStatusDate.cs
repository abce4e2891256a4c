using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A status given to an application submission on a date (STATUS_DATE).
    /// </summary>
    public class ApplicationStatusDate : Model<string>
    {
        public DateTime StatusDate { get; set; }

        public ApplicationStatus Status { get; set; }
    }
}
