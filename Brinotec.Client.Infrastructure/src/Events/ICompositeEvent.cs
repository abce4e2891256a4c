namespace Brinotec.Client.Infrastructure.Events
{
    /// <summary>
    /// Marks a class as an event payload that is published and subscribed through the
    /// EventAggregator extensions (Publish, Subscribe&lt;TEvent&gt;, Unsubscribe&lt;TEvent&gt;).
    /// </summary>
    public interface ICompositeEvent
    {
    }
}
