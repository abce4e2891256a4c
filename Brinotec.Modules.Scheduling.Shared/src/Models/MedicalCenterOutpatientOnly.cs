namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Whether a division is outpatient only.
    /// </summary>
    public class MedicalCenterOutpatientOnly
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
