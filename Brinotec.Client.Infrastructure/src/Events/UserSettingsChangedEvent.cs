/*
 * Announces changed user settings, carrying whether to run in integrated mode.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class UserSettingsChangedEvent : ICompositeEvent
    {
        public bool RunInIntegratedMode { get; set; }
    }
}
