using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A record flag assigned to a patient.
    /// </summary>
    public class PatientRecordFlag : Model<string>
    {
        public Patient Patient { get; set; }

        public string LocalFlagName { get; set; }

        public string NationalFlagName { get; set; }

        public bool Active { get; set; }

        public DateTime? ReviewDate { get; set; }
    }
}
