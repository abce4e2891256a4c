/*
 * Reference data entry for a religious preference with id, name, code and an Inactive flag.
 */
using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A religious preference.
    /// </summary>
    public class Religion : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
