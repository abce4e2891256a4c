namespace Brinotec.Common.Models
{
    /// <summary>
    /// A location (a LOCATION row) with its short name.
    /// </summary>
    public class Location : Model<string>
    {
        public string Name { get; set; }

        public string ShortName { get; set; }
    }
}
