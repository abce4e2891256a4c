namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// How far an appointment has been converted to an encounter.
    /// </summary>
    public class EncounterConversionStatus
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
