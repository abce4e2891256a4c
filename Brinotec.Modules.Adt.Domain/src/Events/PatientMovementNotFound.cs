using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    /// <summary>
    /// Carries no data; its handler returns the PatientMovementNotFound error code to the caller.
    /// </summary>
    public class PatientMovementNotFound : IDomainEvent
    {
    }
}
