using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A hospital location (a clinic or ward), keyed by its IEN.
    /// </summary>
    public class HospitalLocation : Model<string>
    {
        public string Name { get; set; }

        public Institution Institution { get; set; }

        public MedicalCenterDivision Division { get; set; }

        public DateTime? InactivateDate { get; set; }

        public DateTime? ReactivateDate { get; set; }

        /// <summary>
        /// A location is active until its inactivate date, and again from a later reactivate date.
        /// </summary>
        public bool Active
        {
            get
            {
                var today = DateTime.Today;
                if (!InactivateDate.HasValue || InactivateDate.Value > today)
                {
                    return true;
                }
                return ReactivateDate.HasValue && ReactivateDate.Value >= InactivateDate.Value && ReactivateDate.Value <= today;
            }
        }
    }
}
