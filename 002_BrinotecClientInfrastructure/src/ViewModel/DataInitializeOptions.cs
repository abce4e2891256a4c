namespace Brinotec.Client.Infrastructure.ViewModel
{
    /// <summary>
    /// Manual is 0, so an unset field of this type reads as Manual.
    /// </summary>
    public enum DataInitializeOptions
    {
        Manual,
        InitializeImmediately,
        InitializeWhenActivated
    }
}
