/*
 * Models a patient who can be admitted, and tracks that patient's current admission, movement,
 * room and care team. AdmitPatient asks IADTService a fixed series of yes/no questions, passing
 * the patient Id as a string. On the first rule that fails, it raises a domain event and returns
 * null. Otherwise it builds a PatientAdmissionEntity, appends it to PatientAdmissions and passes
 * it on for provider and specialty setup. The Update methods set the current-state references, and
 * some of them ignore null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class ADTPatientEntity : AggregateRoot<long>
    {
        /*Needed for Lazy Loaded Enties*/
        public virtual PatientAdmissionEntity CurrentAdmission { get; set; }
        public virtual PatientTransferEntity CurrentMovement { get; set; }
        public virtual RoomBed CurrentRoom { get; set; }
        public virtual Condition Condition { get; set; }
        public virtual FacilityTreatingSpecialty TreatingSpecialty { get; set; }
        public virtual Person Provider { get; set; }
        public virtual Person AttendingPhysician { get; set; }
        public virtual IList<PatientAdmissionEntity> PatientAdmissions { get; set; }

        public ADTPatientEntity()
        {
            // Starts the list empty so that AdmitPatient can add to it on a newly constructed
            // patient without a null check.
            PatientAdmissions = new List<PatientAdmissionEntity>();
        }

        /// <summary>
        /// A failed rule gives a null result rather than an exception, and the reason is carried
        /// only by the raised domain event. Callers must therefore check the result for null and
        /// listen for the event to learn why.
        /// </summary>
        public virtual PatientAdmissionEntity AdmitPatient(IADTService service, DateTime admissionDateTime, 
            FacilityMovementType movementType, FacilityTreatingSpecialty treatingSpecialty, Ward ward, RoomBed roombed, 
            string shortDiagnosis, bool scheduledAdmission, bool excludeFromDirectory, Person user,
            AdmissionTypeUb04 admissionType, AdmissionSource admissionSource, string referringProvider,
            Person admittingProvider, Person attendingPhysician, TransferFacility transferFacility, Condition condition,
            string diagnosis)
        {
            // The checks run in this order and stop at the first hit. A patient who both has a
            // temporary chart number and is deceased raises only PatientHasTemporaryChartNumber.
            if (service.DoesPatientHaveTemporaryChartNumber(Id.ToString()))
            {
                DomainEvents.Raise(new PatientHasTemporaryChartNumber());
                return null;
            }

            if (service.IsPatientDeceased(Id.ToString()))
            {
                DomainEvents.Raise(new PatientIsDeceased());
                return null;
            }

            if (service.IsAdmissionDateBeforeLastDischarge(Id.ToString(), admissionDateTime))
            {
                DomainEvents.Raise(new AdmissionDateTimeIsBeforePreviousDischarge());
                return null;
            }

            if (service.IsPatientAlreadyAdmitted(Id.ToString()))
            {
                DomainEvents.Raise(new PatientIsCurrentlyAdmitted());
                return null;
            }
            
            // Occupancy is checked only when a bed is given, so a null roombed skips this rule and
            // admits to the ward with no bed. The second argument is passed as null.
            if (roombed != null && service.IsRoomBedOccupied(roombed.ID, null))
            {
                DomainEvents.Raise(new RoomBedIsOccupied());
                return null;
            }

            // The check-in movement number is the service's last movement number plus one, so 41
            // gives 42. The two flags are stored as 0 or 1 through Convert.ToInt32, so a true
            // scheduledAdmission becomes 1. AsihSequence starts at 0.
            var patientAdmission = new PatientAdmissionEntity
            {
                AdmissionDateTime = admissionDateTime,
                Transaction = movementType.TransactionType,
                Patient = this,
                TypeOfMovement = movementType,
                WardLocation = ward,
                RoomBed = roombed,
                ShortDiagnosis = shortDiagnosis,
                AdmissionCheckInMovement = service.GetLastMovementIen() + 1,
                MasMovementType = movementType.MovementType,
                AsihSequence = 0,
                ScheduledAdmission = Convert.ToInt32(scheduledAdmission),
                FacilityDirectoryExclusion = Convert.ToInt32(excludeFromDirectory),
                FacilityDirectoryTimeStamp = DateTime.Now,
                FacilityDirectoryUser = user,
                EnteredBy = user,
                EnteredOn = DateTime.Now,
                LastEditedBy = user,
                LastEditedOn = DateTime.Now,
                AdmissionTypeUb04 = admissionType,
                AdmissionSourceUb04 = admissionSource,
                TransferFacility = transferFacility,
                Diagnosis = diagnosis
            };

            // The admission is already in this patient's list when
            // AdmissionProviderSpecailtyChange runs. That call also receives this patient, so both
            // sides refer to the same new admission.
            PatientAdmissions.Add(patientAdmission);
            patientAdmission.AdmissionProviderSpecailtyChange(service, this, admissionDateTime, admittingProvider, 
                attendingPhysician, referringProvider, treatingSpecialty, user);

            return patientAdmission;
        }

        /// <summary>
        /// Returns true only when all of these hold: an admission with this Id exists, it has at
        /// least one transfer, and both the admission's check-in movement test and its first
        /// transfer's physical movement test pass. Any missing piece gives false.
        /// </summary>
        public virtual bool AreAdmissionIdReferencesConcurrent(long admissionId)
        {
            var admission = PatientAdmissions.FirstOrDefault(x => x.Id == admissionId);
            if (admission == null)
            {
                return false;
            }

            // Takes whichever transfer comes first in the list's current order.
            var movement = admission.PatientTransfers.FirstOrDefault();
            if (movement == null)
            {
                return false;
            }

            // This variable holds the result of the check-in movement test. Both tests run before
            // their results are combined, so neither is skipped once this point is reached.
            var hasCheckOutMovement = admission.DoesAdmissionCheckInMovementMatchAdmissionId();
            var movementAdmissionIDMatched = movement.DoesRelatedPhysicalMovementMatchAdmissionId();

            return hasCheckOutMovement && movementAdmissionIDMatched;
        }

        /// <summary>
        /// The current admission, movement and room setters assign without a check, so passing null
        /// clears the reference.
        /// </summary>
        public virtual void UpdateCurrentAdmission(PatientAdmissionEntity currentAdmission)
        {
            CurrentAdmission = currentAdmission;
        }

        public virtual void UpdateCurrentMovement(PatientTransferEntity currentMovement)
        {
            CurrentMovement = currentMovement;
        }

        public virtual void UpdateCurrentRoom(RoomBed currentRoom)
        {
            CurrentRoom = currentRoom;
        }

        /// <summary>
        /// The condition, specialty, provider and attending physician setters ignore null. Through
        /// these methods, those references can be replaced but never cleared.
        /// </summary>
        public virtual void UpdateCondition(Condition condtion)
        {
            if (condtion != null) Condition = condtion;
        }

        public virtual void UpdateTreatingSpecialty(FacilityTreatingSpecialty specialty)
        {
            if (specialty != null) TreatingSpecialty = specialty;
        }

        public virtual void UpdateAdmittingProvider(Person provider)
        {
            if (provider != null) Provider = provider;
        }

        public virtual void UpdateAttendingPhysician(Person attendingProvider)
        {
            if (attendingProvider != null) AttendingPhysician = attendingProvider;
        }
    }
}
