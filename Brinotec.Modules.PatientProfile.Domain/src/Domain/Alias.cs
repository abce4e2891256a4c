using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// Another name the patient is known by.
    /// </summary>
    public class Alias : Entity<string>
    {
        public virtual string Name { get; set; }

        public virtual Patient Patient { get; set; }
    }
}
