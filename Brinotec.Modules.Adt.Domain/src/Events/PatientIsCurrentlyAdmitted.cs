/*
 * Domain event with no data; its handler answers with the matching ADT error code.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class PatientIsCurrentlyAdmitted : IDomainEvent
    {
    }
}
