namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The purpose of a patient appointment.
    /// </summary>
    public class PurposeOfVisit
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
