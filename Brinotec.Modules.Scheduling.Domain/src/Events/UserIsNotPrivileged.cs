/*
 * Names the user and clinic, by numeric id, for a privilege failure.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class UserIsNotPrivileged : IDomainEvent
    {
        public long UserId { get; set; }
        public long ClinicId { get; set; }
    }
}
