/*
 * Scheduler display modes; Junk holds value 0, so a default-initialised field reads Junk.
 */
namespace Brinotec.Modules.Scheduling.Model
{
    public enum ScheduleViewMode
    {
        Junk,
        Day,
        Week,
        Month,
        TimeLine,
        List,
        Provider
    }
}
