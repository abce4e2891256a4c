/*
 * Flat, string-only record that pairs a treating specialty code and ward abbreviation with a
 * patient's PatientHrn and name.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    
    public class AdsData
    {
        public string TreatingSpecialityCode { get; set; }
        public string WardAbbreviation { get; set; }
        public string PatientHrn{ get; set; }
        public string PatientName { get; set; }

    }
}
