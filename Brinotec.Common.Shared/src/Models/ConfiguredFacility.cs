namespace Brinotec.Common.Models
{
    /// <summary>
    /// A facility the server is configured for, as offered at sign-in. It carries no connection
    /// details.
    /// </summary>
    public class ConfiguredFacility
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
