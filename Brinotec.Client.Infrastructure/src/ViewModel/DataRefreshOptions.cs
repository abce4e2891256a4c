namespace Brinotec.Client.Infrastructure.ViewModel
{
    /// <summary>
    /// Manual is 0, the value of an unset field of this type.
    /// </summary>
    public enum DataRefreshOptions
    {
        Manual,
        RefreshOnActivate,
        RefreshOnSchedule,
        // Names the modules' screens give their strategies.
        Never = Manual,
        RefreshWhenViewed = RefreshOnActivate
    }
}
