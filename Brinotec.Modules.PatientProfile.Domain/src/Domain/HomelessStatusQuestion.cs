using System;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// One answer of a patient to the homeless question.
    /// </summary>
    public class HomelessStatusQuestion : AggregateRoot<string>
    {
        public virtual Patient Patient { get; set; }

        public virtual DateTime HomelessStatusQuestionDate { get; set; }

        public virtual HomelessStatus HomelessStatus { get; set; }

        public virtual HomelessType HomelessType { get; set; }
    }
}
