namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The status of a patient appointment: N (no-show), C (cancelled by clinic), PC (cancelled by patient), and the A forms of each (auto rebook). None means the appointment stands.
    /// </summary>
    public class PatientAppointmentStatus
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
