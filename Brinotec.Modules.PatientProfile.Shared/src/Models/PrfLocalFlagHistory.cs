using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A change made to a local patient record flag.
    /// </summary>
    public class PrfLocalFlagHistory : Model<long>
    {
        public PrfLocalFlag FlagName { get; set; }

        public DateTime FlagEditDateTime { get; set; }

        public Person EnteredEditedBy { get; set; }
    }
}
