using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// A place the patient reaches the internet from, as one answer gave it.
    /// </summary>
    public class InternetAccessMethod : Entity<string>
    {
        public virtual AccessTheWebFrom AccessMethod { get; set; }

        public virtual InternectAccessQuestionDate InternectAccessQuestionDate { get; set; }
    }
}
