/*
 * Reference-data choice for the pharmacy label setting of InpatientWardParameters, with an id,
 * name, code and inactive flag.
 */
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class InpatientLabelForPharmacy : Brinotec.Common.IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
