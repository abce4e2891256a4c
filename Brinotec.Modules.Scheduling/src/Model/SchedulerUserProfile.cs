namespace Brinotec.Modules.Scheduling.Model
{
    /// <summary>
    /// A user's scheduler settings as ISchedulerSettingsService loads and applies them. The
    /// interface has no implementation and no caller, so no setting is kept yet.
    /// </summary>
    public class SchedulerUserProfile
    {
    }
}
