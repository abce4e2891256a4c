/*
 * Holds one group of category sequence items and gives it value equality, so two instances with
 * the same patient, effective date and category count as one in comparisons and hash-based
 * collections.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The coverages a patient's category sequence lists from one effective date on
    /// (AG_SEQUENCE_EFFECTIVE_DATE_GROUP_VIEW).
    /// </summary>
    public class CategoryPrioritizingSequence : Model<long>
    {
        public string PatientId { get; set; }

        public DateTime EffectiveDateOfPriority { get; set; }

        public Category Category { get; set; }

        public DateTime DateTimeOfEntry { get; set; }

        private IList<CategoryPrioritizingSequenceItem> groupItems = new List<CategoryPrioritizingSequenceItem>();

        public IList<CategoryPrioritizingSequenceItem> GroupItems
        {
            get { return groupItems; }
            set { groupItems = value; }
        }

        /// <summary>
        /// A group is identified by its patient, effective date and category.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CategoryPrioritizingSequence;
            // Entry time, items and ID play no part; a missing category compares as a null id, so
            // two groups that both lack one still match.
            return other != null && other.PatientId == PatientId && other.EffectiveDateOfPriority == EffectiveDateOfPriority
                && (other.Category == null ? null : other.Category.Id) == (Category == null ? null : Category.Id);
        }

        public override int GetHashCode()
        {
            // Builds its key from the same three parts Equals compares, so equal groups hash
            // alike; e.g. patient "7" with no category gives "7|ticks|".
            return (PatientId + "|" + EffectiveDateOfPriority.Ticks + "|" + (Category == null ? null : Category.Id)).GetHashCode();
        }
    }
}
