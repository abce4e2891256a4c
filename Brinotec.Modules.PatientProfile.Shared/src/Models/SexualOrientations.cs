/*
 * Record keyed by a string id for one sexual orientation entry: a code, a SexualOrientation value,
 * an Other text, a display name and a non-nullable entry date.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One sexual orientation entry of a patient.
    /// </summary>
    public class SexualOrientations : Model<string>
    {
        public string Code { get; set; }

        public DateTime DateEntered { get; set; }

        public SexualOrientation Name { get; set; }

        public string Other { get; set; }

        public string DisplayName { get; set; }
    }
}
