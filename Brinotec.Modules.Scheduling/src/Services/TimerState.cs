/*
 * Two-state flag recording whether a timer is stopped or started.
 */
namespace Brinotec.Modules.Scheduling.Services
{
    public enum TimerState
    {
        Stopped,
        Started
    }
}
