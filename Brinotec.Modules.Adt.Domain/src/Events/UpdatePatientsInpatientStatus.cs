/*
 * Domain event describing a change to a patient's inpatient status. Its long ids use 0 to mean
 * none, and its string ids use null or empty to mean none. Its flags choose which patient fields
 * the handler changes, in the order the handler applies them.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class UpdatePatientsInpatientStatus : IDomainEvent
    {
        public long PatientId { get; set; }
        public bool UpdateCurrentRoom { get; set; }
        public long RoomBedId { get; set; }
        public string TreatingSpecialtyId { get; set; }
        public string AdmittingProviderId { get; set; }
        public string AttendingProviderId { get; set; }
        public string ConditionId { get; set; }
        public long PatientAdmissionId { get; set; }
        public long PatientTransferId { get; set; }
        public bool UpdateCurrentMovement { get; set; }
        public bool IsPatientDischarged { get; set; }
        public bool IsAdmissionCancelled { get; set; }
        public bool IsAdmission { get; set; }
    }
}
