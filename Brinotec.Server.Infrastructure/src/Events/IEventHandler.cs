/*
 * Typed handler for one domain event type; the in modifier lets a handler of a base event type
 * accept derived events.
 */
namespace Brinotec.Infrastructure.Events
{
    public interface IEventHandler<in T> : IEventHandler where T :  IDomainEvent
    {
        void Handle(T args);
    }
}
