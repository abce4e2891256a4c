/*
 * Parameter record keyed by a long id, with an HL7 update switch, an optional retransmit time and
 * an optional software activation date.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The patient record flag parameters.
    /// </summary>
    public class PrfParameters : Model<long>
    {
        public bool PrfHl7UpdateStatusActive { get; set; }

        public DateTime? PrfHl7RetransmitDateTime { get; set; }

        public DateTime? PrfSoftwareActivationDate { get; set; }
    }
}
