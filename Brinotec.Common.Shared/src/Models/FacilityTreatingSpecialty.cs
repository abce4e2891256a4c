using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Common.Models
{
    /// <summary>
    /// A treating specialty of the facility, keyed by its IEN, with the dates it took effect.
    /// </summary>
    public class FacilityTreatingSpecialty : Model<string>
    {
        /// <summary>
        /// Specialties whose patients are under observation rather than admitted.
        /// </summary>
        static readonly long[] ObservationSpecialties = { 18, 23, 24, 36, 41, 65, 94 };

        private IList<FacilityTreatingSpecialtyEffectiveDate> effectiveDates;

        public FacilityTreatingSpecialty()
        {
            effectiveDates = new List<FacilityTreatingSpecialtyEffectiveDate>();
        }

        public string Name { get; set; }

        public string Code { get; set; }

        public string GarralinCode { get; set; }

        public long Specialty { get; set; }

        public bool AdmittingService { get; set; }

        /// <summary>
        /// The label a search shows; not stored.
        /// </summary>
        public string DisplayName { get; set; }

        public bool IsObservation
        {
            get { return ObservationSpecialties.Contains(Specialty); }
        }

        public List<FacilityTreatingSpecialtyEffectiveDate> EffectiveDates
        {
            get { return effectiveDates.ToList(); }
            set { effectiveDates = value; }
        }
    }
}
