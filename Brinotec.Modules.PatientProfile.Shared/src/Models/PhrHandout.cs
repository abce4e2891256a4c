using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A personal health record handout entry of a patient.
    /// </summary>
    public class PhrHandout : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime PhrHandoutDate { get; set; }

        public bool Handout { get; set; }
    }
}
