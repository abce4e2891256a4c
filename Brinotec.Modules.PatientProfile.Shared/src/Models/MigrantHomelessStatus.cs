using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The migrant worker and homeless answers of a patient.
    /// </summary>
    public class MigrantHomelessStatus
    {
        public List<MigrantWorker> MigrantWorker { get; set; }

        public List<Homeless> Homeless { get; set; }
    }
}
