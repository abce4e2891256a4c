/*
 * Reference data entry for legal sex with id, name, code and an Inactive flag.
 */
using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A legal sex code.
    /// </summary>
    public class LegalSex : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
