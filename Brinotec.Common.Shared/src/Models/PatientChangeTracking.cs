using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// When a patient record was last updated.
    /// </summary>
    public class PatientChangeTracking : Model<string>
    {
        public DateTime DateTimeOfLastUpdate { get; set; }
    }
}
