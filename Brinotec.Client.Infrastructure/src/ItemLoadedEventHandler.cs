/*
 * Declares the delegate for item-loaded events, which carries ItemLoadedEventArgs.
 */
namespace Brinotec.Client.Infrastructure
{
    public delegate void ItemLoadedEventHandler(object sender, ItemLoadedEventArgs e);
}
