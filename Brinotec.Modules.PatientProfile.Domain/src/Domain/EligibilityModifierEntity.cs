using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// An eligibility modifier as it is written.
    /// </summary>
    public class EligibilityModifierEntity : Entity<long>
    {
        public virtual string ModifierDescription { get; set; }

        public virtual string Type { get; set; }
    }
}
