/*
 * Granularity of a calendar selection: one day, a week, or a month.
 */
namespace Brinotec.Modules.Scheduling.Behaviors
{
    public enum CalenderSelectionViewMode
    {
        Day,
        Week,
        Month
    }
}
