/*
 * Record keyed by a string id for one gender identity entry: a code, a GenderIdentity value, an
 * Other text, a display name and a non-nullable entry date.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One gender identity entry of a patient.
    /// </summary>
    public class GenderIdentities : Model<string>
    {
        public string Code { get; set; }

        public DateTime DateEntered { get; set; }

        public GenderIdentity Name { get; set; }

        public string Other { get; set; }

        public string DisplayName { get; set; }
    }
}
