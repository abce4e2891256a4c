/*
 * Selects the shown part of the day: morning, afternoon, or all.
 */
namespace Brinotec.Modules.Scheduling.Model
{
    public enum DisplayTimeMode
    {
        AM,
        PM,
        AllDay
    }
}
