namespace Brinotec.Common
{
    /// <summary>
    /// Marks an event raised through DomainEvents.
    /// </summary>
    public interface IDomainEvent
    {
    }
}
