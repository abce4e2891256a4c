/*
 * Event data that carries the list of newly loaded items to DataLoaded handlers.
 */
using System;
using System.Collections;

namespace Brinotec.Client.Infrastructure
{
    public class DataLoadedEventArgs : EventArgs
    {
        public DataLoadedEventArgs(IList newItems)
        {
            NewItems = newItems;
        }

        public IList NewItems { get; private set; }
    }
}
