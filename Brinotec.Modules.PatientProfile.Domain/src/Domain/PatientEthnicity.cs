/*
 * Pairs a patient's ethnicity with the method by which it was collected.
 */
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PatientEthnicity
    {
        public virtual Ethnicity Ethnicity { get; set; }
        public virtual RaceAndEthnicityCollectionMethod CollectionMethod { get; set; }
    }
}
