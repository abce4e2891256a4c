using System;
using System.Collections.Generic;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// One answer of a patient to the internet access question, with the places he reaches it from.
    /// </summary>
    public class InternectAccessQuestionDate : Entity<string>
    {
        public virtual Patient Patient { get; set; }

        public virtual bool CanYouAccessTheInternet { get; set; }

        public virtual DateTime? InternetAccessQuestionDate { get; set; }

        public virtual IList<InternetAccessMethod> InternetAccessMethod { get; set; }
    }
}
