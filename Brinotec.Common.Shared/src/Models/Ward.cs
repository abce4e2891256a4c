namespace Brinotec.Common.Models
{
    /// <summary>
    /// A ward location, keyed by its row id.
    /// </summary>
    public class Ward : Model<long>
    {
        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public MedicalCenterDivision Division { get; set; }

        /// <summary>
        /// The key of the ward's hospital location.
        /// </summary>
        public string HospitalLocation { get; set; }

        public bool CurrentlyOutOfService { get; set; }
    }
}
