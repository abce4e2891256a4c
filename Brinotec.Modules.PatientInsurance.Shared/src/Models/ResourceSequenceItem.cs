using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// One coverage of a patient in an insurance sequence (AG_ALTERNATE_RESOURCE_DETAIL_VIEW); the
    /// sequence fields are filled by the client.
    /// </summary>
    public class ResourceSequenceItem : Model<string>
    {
        /// <summary>
        /// The insurer's IEN.
        /// </summary>
        public string Insurer { get; set; }

        public Patient Patient { get; set; }

        public string InsurerName { get; set; }

        public Insurer Plan { get; set; }

        public string PolicyNumber { get; set; }

        public string PolicyHolder { get; set; }

        public string RecordPtr { get; set; }

        public string Coverage { get; set; }

        public string CoverageType { get; set; }

        public DateTime? EligBeginDate { get; set; }

        public DateTime? EligEndDate { get; set; }

        public Category Category { get; set; }

        public Person EnteredBy { get; set; }

        public int Priority { get; set; }

        public DateTime EffectiveDateOfPriority { get; set; }

        public DateTime DateOfEntry { get; set; }

        public string SequenceName { get; set; }

        public string PriorityKey { get; set; }

        public string PartDInsurerName { get; set; }

        /// <summary>
        /// Active until its eligibility has ended.
        /// </summary>
        public bool Active
        {
            get { return !EligEndDate.HasValue || EligEndDate.Value > DateTime.Now; }
        }
    }
}
