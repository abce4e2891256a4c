using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// An HL7 transmission of a patient record flag assignment history entry.
    /// </summary>
    public class PrfTransmissionLog : Model<long>
    {
        public PrfAssignmentHistory AssignmentHistory { get; set; }

        public DateTime? TransmissionDateTime { get; set; }

        public DateTime? AcknowledgementReceivedDateTime { get; set; }
    }
}
