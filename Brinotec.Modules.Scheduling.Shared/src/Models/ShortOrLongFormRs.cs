namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Whether a site prints the short or the long routing slip.
    /// </summary>
    public class ShortOrLongFormRs
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
