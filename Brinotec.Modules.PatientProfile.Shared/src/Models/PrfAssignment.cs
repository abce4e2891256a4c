/*
 * Record keyed by a long id for one flag assignment together with a history entry: action,
 * optional date, who entered and approved it, and comments. The flag can be held as a
 * PrfLocalFlag, as a PrfNationalFlag, or by the plain FlagName and Category strings; nothing here
 * keeps these in step. Status is a plain bool, and ReviewDate is nullable.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A patient record flag assigned to a patient.
    /// </summary>
    public class PrfAssignment : Model<long>
    {
        public long Number { get; set; }

        public DateTime? DateTime { get; set; }

        public PrfAssignmentHistoryAction Action { get; set; }

        public Person EnteredBy { get; set; }

        public Person ApprovedBy { get; set; }

        public string HistoryComments { get; set; }

        public Patient Patient { get; set; }

        public PrfLocalFlag FlagNameLocalFlag { get; set; }

        public PrfNationalFlag FlagNameNationalFlag { get; set; }

        public bool Status { get; set; }

        public Institution OwnerSite { get; set; }

        public Institution OriginatingSite { get; set; }

        public DateTime? ReviewDate { get; set; }

        public string AssignmentNarrative { get; set; }

        public string Category { get; set; }

        public string FlagName { get; set; }
    }
}
