/*
 * Event data giving the sort descriptions to apply when refreshing.
 */
using System;

namespace Brinotec.Client.Infrastructure
{
    public class RefreshingEventArgs : EventArgs
    {
        public System.ComponentModel.SortDescriptionCollection SortDescriptions { get; set; }
    }
}
