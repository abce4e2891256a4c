namespace Brinotec.Modules.Scheduling
{
    /// <summary>
    /// Names of the scheduling action rules (Actions/*) that view models ask the action catalog
    /// about.
    /// </summary>
    public static class SchedulingEvents
    {
        public const string CanModifyAppointments = "CanModifyAppointments";
        public const string CanOverbookAppointments = "CanOverbookAppointments";
        public const string CanMasterOverbookAppointments = "CanMasterOverbookAppointments";
    }
}
