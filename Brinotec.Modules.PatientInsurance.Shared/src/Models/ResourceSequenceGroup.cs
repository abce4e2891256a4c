/*
 * Holds a patient's coverages for one category as a sequence list.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The insurance sequence of a patient for one category (AG_SEQUENCE_GROUP_VIEW).
    /// </summary>
    public class ResourceSequenceGroup : Model<string>
    {
        public Patient Patient { get; set; }

        public Category Category { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new group has a usable Sequence; the setter still accepts
        /// any list, null included.
        /// </summary>
        private IList<ResourceSequenceItem> sequence = new List<ResourceSequenceItem>();

        public IList<ResourceSequenceItem> Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }
    }
}
