namespace Brinotec.Infrastructure.Events
{
    /// <summary>
    /// Marks an event handler, so the handler scan can find every IEventHandler&lt;T&gt;.
    /// </summary>
    public interface IEventHandler
    {
    }
}
