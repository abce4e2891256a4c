using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One answer of a patient to the migrant worker question.
    /// </summary>
    public class MigrantWorker : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime MigrantWorkerQuestionDate { get; set; }

        public MigrantWorkerStatus MigrantWorkerStatus { get; set; }

        public MigrantWorkerType MigrantWorkerType { get; set; }
    }
}
