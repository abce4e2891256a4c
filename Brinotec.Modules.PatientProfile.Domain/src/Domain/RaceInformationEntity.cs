/*
 * Persisted entity with a string key that records one race for a patient, together with the method
 * used to collect it.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class RaceInformationEntity : Entity<string>
    {
        public virtual string IEN { get; set; } 
        public virtual Patient Patient { get; set; }
        public virtual Race Race { get; set; }
        public virtual RaceAndEthnicityCollectionMethod CollectionMethod { get; set; } 
    }
}
