using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// One answer of a patient to the homeless question.
    /// </summary>
    public class Homeless : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime HomelessStatusQuestionDate { get; set; }

        public HomelessStatus HomelessStatus { get; set; }

        public HomelessType HomelessType { get; set; }
    }
}
