/*
 * Event data carrying one loaded item, typed as object.
 */
using System;

namespace Brinotec.Client.Infrastructure
{
    public class ItemLoadedEventArgs : EventArgs
    {
        public ItemLoadedEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }
}
