/*
 * Reference-data value held by MasMovementType.ModuleGeneratedOrSelectable, with a string id,
 * code, name and inactive flag.
 */
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class ModuleGeneratedOrSelected : Brinotec.Common.IReferenceData
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }
    }
}
