/*
 * Reference data entry with id, name, code and an Inactive flag, shaped like the other
 * IReferenceData types here.
 */
using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The kind of homelessness.
    /// </summary>
    public class HomelessType : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
