/*
 * Record keyed by a string id that ties a directive answer, a reason and an EligibilityModifiers
 * type to a patient and entry date; Directive is nullable, so unanswered differs from false.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One advance directive entry of a patient.
    /// </summary>
    public class AdvanceDirective : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime DateOfEntry { get; set; }

        public bool? Directive { get; set; }

        public string Reason { get; set; }

        public EligibilityModifiers Type { get; set; }
    }
}
