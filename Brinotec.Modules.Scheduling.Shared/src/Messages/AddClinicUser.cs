namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// A user of a clinic and his rights there.
    /// </summary>
    public class AddClinicUser
    {
        public string UserId { get; set; }

        public bool CanModifyAppointments { get; set; }

        public bool CanModifySchedule { get; set; }

        public bool CanOverbook { get; set; }

        public bool MasterOverbook { get; set; }
    }
}
