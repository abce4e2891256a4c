using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// The additional registration information kept on a patient's record.
    /// </summary>
    public class Notes : Entity<long>
    {
        public virtual string Note { get; set; }
    }
}
