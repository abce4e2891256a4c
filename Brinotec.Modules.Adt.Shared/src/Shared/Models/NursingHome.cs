/*
 * Reference-data entry for a nursing home, with a string id, code, display name and inactive flag.
 */
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class NursingHome : Brinotec.Common.IReferenceData
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }
    }
}
