/*
 * Contract for loading the user's scheduler profile and applying a profile.
 */
namespace Brinotec.Modules.Scheduling.Model
{
    public interface ISchedulerSettingsService
    {
        SchedulerUserProfile Load();
        void Apply(SchedulerUserProfile settings);
    }
}
