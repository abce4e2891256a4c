/*
 * Domain event with no fields; raising it is itself the whole signal that HRN generation failed.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class HRNGenerationFailed : IDomainEvent
    {
    }
}
