namespace Brinotec.Common.Models
{
    /// <summary>
    /// The disposition of a health record; Code and Name hold the short and long descriptions.
    /// </summary>
    public class PatientRecordDisposition : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
