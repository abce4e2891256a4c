using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// The directions to a patient's home, kept on the patient's record.
    /// </summary>
    public class PatientLocationOfHome : AggregateRoot<long>
    {
        public virtual string LocationOfHome { get; set; }

        public virtual void ChangeLocationOfHome(string locationOfHome)
        {
            LocationOfHome = locationOfHome;
        }
    }
}
