namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// The status code of a patient appointment (APPOINTMENT_2C2_98_SOC_STATUS).
    /// </summary>
    public class AppointmentStatusSoc
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
