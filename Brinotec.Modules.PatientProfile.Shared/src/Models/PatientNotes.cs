using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One line of the notes kept on a patient.
    /// </summary>
    public class PatientNotes : Model<string>
    {
        public Patient Patient { get; set; }

        public string Notes { get; set; }
    }
}
