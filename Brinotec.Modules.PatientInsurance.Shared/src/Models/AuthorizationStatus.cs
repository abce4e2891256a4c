using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The status of a prior authorization.
    /// </summary>
    public class AuthorizationStatus : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
