namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The process that created an outpatient encounter.
    /// </summary>
    public class OriginatingProcessType
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
