using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// One ethnicity of a patient and how it was collected.
    /// </summary>
    public class EthnicityInformationEntity : Entity<string>
    {
        public virtual string IEN { get; set; }

        public virtual Patient Patient { get; set; }

        public virtual Ethnicity Ethnicity { get; set; }

        public virtual RaceAndEthnicityCollectionMethod EthnicityCollectionMethod { get; set; }
    }
}
