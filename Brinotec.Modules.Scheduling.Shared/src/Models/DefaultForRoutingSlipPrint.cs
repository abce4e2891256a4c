namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Whether a site prints routing slips by default.
    /// </summary>
    public class DefaultForRoutingSlipPrint
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
