using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A personal health record access entry of a patient.
    /// </summary>
    public class PhrAccess : Model<string>
    {
        public DateTime PhrAccessDate { get; set; }

        public bool Access { get; set; }
    }
}
