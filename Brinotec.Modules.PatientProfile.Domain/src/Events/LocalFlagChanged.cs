/*
 * Domain event carrying the id of a changed local flag and the reason given for the edit.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
    public class LocalFlagChanged : IDomainEvent
    {
        public long LocalFlagId { get; set; }

        public string EditReason { get; set; }
    }
}
