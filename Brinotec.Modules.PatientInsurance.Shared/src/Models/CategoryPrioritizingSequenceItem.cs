/*
 * Model of one coverage in a category sequence, keyed by a long id through Model<long>, with
 * Priority giving the coverage's place in the sequence.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// One coverage in a category sequence, in its order (AG_SEQUENCE_VIEW).
    /// </summary>
    public class CategoryPrioritizingSequenceItem : Model<long>
    {
        public string PatientId { get; set; }

        /// <summary>
        /// Insurer is a plain string here, while Plan holds an Insurer object.
        /// </summary>
        public string Insurer { get; set; }

        public string InsurerName { get; set; }

        public Category Category { get; set; }

        public DateTime EffectiveDateOfPriority { get; set; }

        public DateTime? EligBeginDate { get; set; }

        public DateTime? EligEndDate { get; set; }

        public string PolicyNumber { get; set; }

        public Insurer Plan { get; set; }

        public Person EnteredBy { get; set; }

        /// <summary>
        /// A plain int with no range set in this class; it is 0 when unset.
        /// </summary>
        public int Priority { get; set; }
    }
}
