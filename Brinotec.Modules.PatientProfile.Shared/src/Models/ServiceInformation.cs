using System;
using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The last military service period of a patient.
    /// </summary>
    public class ServiceInformation : IModelComponent
    {
        public bool? Connected { get; set; }

        public DateTime? EntryDateLast { get; set; }

        public DateTime? SeparationDateLast { get; set; }

        public BranchOfService BranchLast { get; set; }
    }
}
