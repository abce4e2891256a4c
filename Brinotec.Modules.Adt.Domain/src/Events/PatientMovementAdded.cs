/*
 * Domain event describing one added patient movement by string ids and an int movement type,
 * handled by PatientMovementAddedEventHandler.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class PatientMovementAdded : IDomainEvent
    {
        public string PatientId { get; set; }
        public int PatientMovementType { get; set; }
        public string PatientMovementId { get; set; }
        public string PatientSpecialtyMovementId { get; set; }
        public string PatientAdmissionMovementId { get; set; }
    }
}
