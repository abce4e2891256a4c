/*
 * Record keyed by a string id for one legal document of a patient; the effective, added-to-file
 * and end dates are nullable, while DatetimeOfEntry is non-nullable and defaults to
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A legal document on file for a patient.
    /// </summary>
    public class PatientsLegalDocs : Model<string>
    {
        public EligibilityModifiers LegalDocument { get; set; }

        public string Document { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public DateTime? DateAddedToFile { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime DatetimeOfEntry { get; set; }

        public Person EnteredBy { get; set; }

        public Patient Patient { get; set; }
    }
}
