using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A patient's health record number at one facility.
    /// </summary>
    public class HealthRecordNumber : Model<string>
    {
        public string RecordNumber { get; set; }

        public Facility Facility { get; set; }

        public HealthRecordStatus Status { get; set; }

        public PatientRecordDisposition RecordDisposition { get; set; }

        public DateTime? DateInactivatedDeleted { get; set; }
    }
}
