using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A status an application submission is given; "D" (denied) also stands for "RE".
    /// </summary>
    public class ApplicationStatus : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
