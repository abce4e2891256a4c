using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// An eligibility modifier held by a patient; its id is "patientId||modifierId".
    /// </summary>
    public class EligibilityReason : Entity<string>
    {
        public virtual string Ien { get; set; }

        public virtual Patient Patient { get; set; }

        public virtual EligibilityModifiers EligibilityModifier { get; set; }
    }
}
