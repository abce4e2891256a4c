/*
 * Empty domain event with no data; its type alone signals the condition.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class DuplicateSSNFound : IDomainEvent
    {
    }
}
