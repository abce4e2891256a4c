using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A short Medicare secondary payer survey of a patient (MSP_PATIENT).
    /// </summary>
    public class MspSurvey : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime DateSurveyGiven { get; set; }

        public bool IsMspPatient { get; set; }

        public MedicareSecondaryReason MedicareSecondaryReason { get; set; }

        public Person WhoCompletedTheForm { get; set; }

        public DateTime? SignatureDate { get; set; }
    }
}
