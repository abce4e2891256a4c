using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One line of the directions to the patient's home.
    /// </summary>
    public class PatientsLocationOfHome : Model<string>
    {
        public Patient Patient { get; set; }

        public string Location { get; set; }
    }
}
