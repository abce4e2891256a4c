/*
 * Declares the checks used around admitting and moving a patient: whether a room-bed exists or is
 * occupied, the patient's admission, chart-number and death status, admission-date ordering, and
 * the movement types for specialty, ward and bed changes.
 */
using System;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IADTService
    {
        bool IsRoomBedCreated(string roomBedName);

        /// <summary>
        /// patientId defaults to null, so callers may leave it out.
        /// </summary>
        bool IsRoomBedOccupied(long roomBedId, string patientId = null);
        long GetLastMovementIen();

        FacilityMovementType GetProviderSpecialtyChangeMovementType();

        FacilityMovementType GetWardTransferMovementType();
        FacilityMovementType GetBedChangeMovementType();
        bool IsPatientAlreadyAdmitted(string patientId);
        bool DoesPatientHaveTemporaryChartNumber(string patientId);
        bool IsPatientDeceased(string patientId);

        bool IsAdmissionDateBeforeLastDischarge(string patientId, DateTime admissionDateTime);

    }
}
