namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// How an appointment relates to the next available one.
    /// </summary>
    public class NextAvaApptIndicator
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }
    }
}
