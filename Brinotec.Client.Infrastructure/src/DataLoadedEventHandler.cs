/*
 * Declares the delegate for DataLoaded events, which carries DataLoadedEventArgs.
 */
namespace Brinotec.Client.Infrastructure
{
    public delegate void DataLoadedEventHandler(object sender, DataLoadedEventArgs e);
}
