/*
 * Names the mode a scheduling operation runs in: normal, reschedule, or migrate.
 */
namespace Brinotec.Modules.Scheduling.Model
{
    public enum ScheduleAction
    {
        Normal,
        Reschedule,
        Migrate
    }
}
