/*
 * Raises DataLoaded through the DataLoadedEventHandler delegate.
 */
namespace Brinotec.Client.Infrastructure
{
    public interface INotifyDataLoaded
    {
        event DataLoadedEventHandler DataLoaded;
    }
}
