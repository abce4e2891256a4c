/*
 * Reference data entry for a pronoun choice with id, name, code and an Inactive flag.
 */
using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A pronoun choice.
    /// </summary>
    public class Pronouns : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
