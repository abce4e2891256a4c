using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// An employer, insurer or patient that can be chosen as a guarantor (AG_GUARANTOR_INSURER_VIEW). ID
    /// reads "n-E", "n-I" or "n-P".
    /// </summary>
    public class GuarantorInsurer : Model<string>
    {
        public string Name { get; set; }

        /// <summary>
        /// "EMPLOYER", "INSURER" or "PATIENT".
        /// </summary>
        public string Type { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string Zip { get; set; }

        public Sex Sex { get; set; }

        public DateTime? DateOfBirth { get; set; }
    }
}
