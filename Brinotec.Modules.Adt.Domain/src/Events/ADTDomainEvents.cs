/*
 * Declares the domain events raised by the ADT module. Only ADTActionTakenTrackSensitivePatient
 * carries data, a patient id. The other four have no members, so their type alone is the signal.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{
    public class ADTActionTakenTrackSensitivePatient : IDomainEvent
    {
        public string PatientId { get; set; }
    }

  

    public class PatientIsDeceased : IDomainEvent
    {

    }

    public class PatientHasTemporaryChartNumber : IDomainEvent
    {

    }

    public class AdmissionDateTimeIsBeforePreviousDischarge : IDomainEvent
    {

    }

    public class CancelMovementFailed : IDomainEvent
    {

    }
}
