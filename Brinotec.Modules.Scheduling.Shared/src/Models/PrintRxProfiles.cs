namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Whether a clinic prints prescription profiles.
    /// </summary>
    public class PrintRxProfiles
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
