/*
 * Answers admission, discharge and transfer checks by querying the injected repository: whether a
 * room bed exists or is held by a current admission, whether a patient is admitted or deceased,
 * and which facility movement types match given codes. Each method runs its own query and keeps no
 * state beyond the repository.
 */
using System;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public class ADTService : IADTService
    {
        private readonly IQueryRepository repository;

        public ADTService(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public bool IsRoomBedCreated(string roomBedName)
        {
            // SingleOrDefault throws if two room beds share the name, so this check relies on
            // names being unique.
            return repository.Query<RoomBed>().SingleOrDefault(x => x.Name == roomBedName) != null;
        }

        public bool IsRoomBedOccupied(long roomBedId, string patientId = null)
        {
            // With a patient ID given, that patient's own current admission is ignored, so the bed
            // only counts as occupied by someone else.
            if (patientId != null)
            {
                return repository.Query<CurrentInpatientAdmission>().Any(x => x.Patient.ID != patientId && x.CurrentRoomBed.ID == roomBedId);                
            }
            return repository.Query<CurrentInpatientAdmission>().Any(x => x.CurrentRoomBed.ID == roomBedId);
        }

        public long GetLastMovementIen()
        {
            return repository.Query<InpatientMovement>().Max(x => x.ID);
        }

        public FacilityMovementType GetProviderSpecialtyChangeMovementType()
        {
            // FirstOrDefault returns null when no facility type maps to the movement type, and the
            // two methods below do the same.
            return repository.Query<FacilityMovementType>().FirstOrDefault(x => x.MovementType.ID == MasMovementType.ProviderSpecialtyChange);
        }

        public FacilityMovementType GetWardTransferMovementType()
        {
            return repository.Query<FacilityMovementType>().FirstOrDefault(x => x.MovementType.ID == MasMovementType.InterwardTransfer);
        }

        public FacilityMovementType GetBedChangeMovementType()
        {
            return repository.Query<FacilityMovementType>().FirstOrDefault(x => x.MovementType.ID == 4);
        }

        public bool IsPatientAlreadyAdmitted(string patientId)
        {
            // An admission counts as open while it has no discharge check-out movement.
            return repository.Query<InpatientAdmission>().Where(x => x.Patient.ID == patientId && x.DischargeCheckOutMovement == null).Count() > 0;
        }

        public bool DoesPatientHaveTemporaryChartNumber(string patientId)
        {
            return false;
        }

        public bool IsPatientDeceased(string patientId)
        {
            var banner = repository.GetById<PatientBanner>(patientId);
             return banner.DateOfDeath.HasValue;
        }

        public bool IsAdmissionDateBeforeLastDischarge(string patientId, DateTime admissionDateTime)
        {
            AdtPatient patient = repository.GetById<AdtPatient>(patientId);

            // True only when a current admission exists and its date and time are at or after the
            // given admission time.
            return patient.CurrentAdmission != null && patient.CurrentAdmission.Datetime >= admissionDateTime;
        }
        
    }
}
