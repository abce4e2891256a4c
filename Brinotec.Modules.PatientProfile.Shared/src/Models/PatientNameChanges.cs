/*
 * Record keyed by a string id for one legal name change: the new name, a document number, the
 * change date, the proof given as an EligibilityModifiers value and who entered it.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A legal name change of a patient.
    /// </summary>
    public class PatientNameChanges : Model<string>
    {
        public string PatientsNameChangedTo { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime DateChanged { get; set; }

        public EligibilityModifiers ProofProvided { get; set; }

        public Person EnteredBy { get; set; }
    }
}
