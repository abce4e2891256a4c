namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Which patient registration edit a site runs when making appointments.
    /// </summary>
    public class PatientRegistrationEdit
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
