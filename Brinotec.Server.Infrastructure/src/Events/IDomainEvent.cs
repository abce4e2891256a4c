namespace Brinotec.Infrastructure.Events
{
    /// <summary>
    /// Marks a domain event, raised through DomainEvents and handled by IEventHandler&lt;T&gt;.
    /// </summary>
    public interface IDomainEvent
    {
    }
}
