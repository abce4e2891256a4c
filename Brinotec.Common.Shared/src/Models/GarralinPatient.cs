/*
 * A model keyed by a string that holds a name, up to three street lines, a city, a State and a zip
 * code.
 */
namespace Brinotec.Common.Models
{
    /// <summary>
    /// A patient's street address.
    /// </summary>
    public class GarralinPatient : Model<string>
    {
        public string Name { get; set; }

        public string Street1 { get; set; }

        public string Street2 { get; set; }

        public string Street3 { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string ZipCode { get; set; }
    }
}
