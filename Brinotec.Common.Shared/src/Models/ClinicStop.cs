using System;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A clinic stop code, inactive from its inactive date on.
    /// </summary>
    public class ClinicStop : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }

        public DateTime? InactiveDate { get; set; }
    }
}
