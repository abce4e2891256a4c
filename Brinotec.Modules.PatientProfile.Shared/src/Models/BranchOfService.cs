using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A branch of military service.
    /// </summary>
    public class BranchOfService : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
