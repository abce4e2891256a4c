/*
 * Declares the operations a visit service offers. These are checking whether an admission can be
 * discharged, admitting a patient and transferring by ward or by specialty. It also covers adding,
 * updating, cancelling and discharging movements. Identifiers pass as strings, and times pass as
 * DateTime.
 */
namespace Brinotec.Modules.Adt.Services
{
    public interface IAdtVisitService
    {
        /// <summary>
        /// Takes only the admission identifier and gives a yes or no answer, so it can be asked
        /// before calling DischargeMovement.
        /// </summary>
        bool CanDischargePatient(string admissionIen);
        /// <summary>
        /// Codes, physician identifiers and diagnoses all arrive as strings, and the result is a
        /// string.
        /// </summary>
        string AdmitPatient(string userId, string facilityId, string patientId, System.DateTime movementDatimeTime, string shortDiagnosis, string wardId, string roomId, string admissionSourceCode, string admissionType, string specialtyId, string admittingPhyscian, string attendingPhysician, string admissionCode, string conditionId, string excludeFromDir, string referringProvider, string transferFacilityId, string diagnosis);
        string TransferWard(string userId, string facilityId, string patientId, System.DateTime movementDatimeTime, string wardId, string roomId, string admissionId);
        string TransferSpecialty(string userId, string facilityId, string patientId, System.DateTime movementDatimeTime, string movementSpecialityId, string attendingPhysicianId, string diagnosis, string admissionId);
        /// <summary>
        /// Unlike the other members, the movement type is an int here, and the result is a long.
        /// </summary>
        long AddMovement(string patientIen, int patientMovementType, string movementIen, string specialtyMovementIen);
        string UpdateMovement(string patientIen, string admissionId, string comments, System.DateTime admitDate, string admitTypeSource04, string ub92Code, string wardId, string roomBed, string treatingSpecialtyGarralinCode, string admittingMdGarralinAdc, string primaryMdGarralinAdc, string attendingMdGarralinAdc, string exludeDir, string admittingDiag, string movementType, string userId, string facilityId);
        /// <summary>
        /// Takes the admission time together with the admission identifier and an int transaction
        /// value.
        /// </summary>
        long CancelMovement(string patientIen, System.DateTime admissionDateTime, int transaction, string admissionId);
        /// <summary>
        /// The discharge status and transfer facility are typed long, unlike the string identifiers
        /// in the other members.
        /// </summary>
        string DischargeMovement(string patientIen, System.DateTime eventDateTime, long dischargeStatusId, string typeOfDischarge, long transferFacility, string userId, string facilityId, string admissionId, bool isReAdmit);
    }
}
