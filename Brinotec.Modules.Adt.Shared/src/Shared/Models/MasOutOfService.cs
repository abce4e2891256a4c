/*
 * Reference-data reason for taking beds out of service, held by OutOfService.Reason, with an id,
 * code, name and inactive flag.
 */
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class MasOutOfService : Brinotec.Common.IReferenceData
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }
    }
}
