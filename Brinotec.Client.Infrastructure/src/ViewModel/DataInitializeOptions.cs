namespace Brinotec.Client.Infrastructure.ViewModel
{
    /// <summary>
    /// Manual is 0, so an unset field of this type reads as Manual.
    /// </summary>
    public enum DataInitializeOptions
    {
        Manual,
        InitializeImmediately,
        InitializeWhenActivated,
        // Names the modules' screens give their strategies; each loads as the one it stands for.
        InitializeWhenViewed = InitializeWhenActivated,
        WhenIsNavTarget = InitializeWhenActivated,
        DataContextAndChildRegions = InitializeWhenActivated,
        LoadAndRefresh = InitializeWhenActivated,
        WithCount = InitializeWhenActivated,
        PreLoad = InitializeImmediately
    }
}
