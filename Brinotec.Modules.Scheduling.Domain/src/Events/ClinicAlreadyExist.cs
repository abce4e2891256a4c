/*
 * Empty event whose handler replies with the clinic-already-exists error code.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class ClinicAlreadyExist : IDomainEvent
    {
    }
}
