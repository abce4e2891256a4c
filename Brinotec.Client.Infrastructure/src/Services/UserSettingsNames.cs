/*
 * Holds setting key strings; each value equals its member name except ColorPaletteName, whose
 * value is "ColorPalette".
 */
namespace Brinotec.Client.Infrastructure.Services
{
    public static class UserSettingsNames
    {
        public const string ColorPaletteName = "ColorPalette";

        /// <summary>
        /// The five Scheduling keys share that prefix and are distinct strings from one another.
        /// </summary>
        public const string SchedulingWidth = "SchedulingWidth";
        public const string SchedulingZoom = "SchedulingZoom";
        public const string SchedulingViewMode = "SchedulingViewMode";
        public const string SchedulingDisplayTimeMode = "SchedulingDisplayTimeMode";
        public const string SchedulingDisplayWaitingList = "SchedulingDisplayWaitingList";

        public const string PreferredDatabase = "PreferredDatabase";

        public const string IntegratedModeState = "IntegratedModeState";
    }
}
