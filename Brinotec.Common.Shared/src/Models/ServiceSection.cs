namespace Brinotec.Common.Models
{
    /// <summary>
    /// A service or section of the facility.
    /// </summary>
    public class ServiceSection : Model<string>
    {
        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public string Description { get; set; }

        public string ScopeOfCare { get; set; }
    }
}
