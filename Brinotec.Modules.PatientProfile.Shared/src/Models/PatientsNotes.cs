using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The notes of a patient as one text, lines joined by a carriage return.
    /// </summary>
    public class PatientsNotes : Model<string>
    {
        public Patient Patient { get; set; }

        public string Notes { get; set; }
    }
}
