using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One legal sex entry of a patient.
    /// </summary>
    public class LegalSexDetails : Model<string>
    {
        public DateTime? EffectiveDate { get; set; }

        public DateTime DateEntered { get; set; }

        public LegalSex Name { get; set; }

        /// <summary>
        /// The legal document that is the source of the entry.
        /// </summary>
        public EligibilityModifiers Source { get; set; }
    }
}
