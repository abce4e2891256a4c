using System;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Services
{
    /// <summary>
    /// Default lookups, duplicate checks and stored procedure wrappers for patient registration.
    /// </summary>
    public interface IPatientProfileService
    {
        /// <summary>
        /// Gets the default eligibility.
        /// </summary>
        /// <returns></returns>
        PatientEligibility DefaultEligibility();

        /// <summary>
        /// Gets the default reason for no Social Security Number
        /// </summary>
        /// <returns></returns>
        ReasonForNoSSN DefaultReasonForNoSSN();

        /// <summary>
        /// Gets the "Emergency" beneficiary entity.
        /// </summary>
        /// <returns></returns>
        Beneficiary EmergencyBeneficiary();

        /// <summary>
        /// Gets the Native American beneficiary entity.
        /// </summary>
        /// <returns></returns>
        Beneficiary NativeBeneficiary();

        /// <summary>
        /// Gets the "Deactive" Patient record status.
        /// </summary>
        /// <returns></returns>
        HealthRecordStatus DeactiveStatus();

        /// <summary>
        /// Gets the default tribe.
        /// </summary>
        /// <returns></returns>
        Tribe DefaultTribe();

        /// <summary>
        /// Gets the default quantum.
        /// </summary>
        /// <returns></returns>
        string DefaultQuantum();

        /// <summary>
        /// Checks wether the SSN entered is duplicate
        /// </summary>
        /// <param name="ssn">The SSN</param>
        /// <param name="entityId">Id of the entity being edited</param>
        /// <returns>Returns true if duplicate exists</returns>
        bool IsSSNDuplicate(string ssn, long entityId);

        /// <summary>
        /// Checks to see whether the hrn number aready exists.
        /// </summary>
        /// <param name="hrn">Health Record Number</param>
        /// <param name="facilityId">Facility Id</param>
        /// <param name="entityId">Current health record number entity Id</param>
        /// <returns>true if duplicate exists; false otherwise</returns>
        bool IsHRNDuplicate(string hrn, string facilityId, string entityId);

        /// <summary>
        /// Creates a pseudo patient social security number based on
        /// the pattern defined by the business unit.
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="middle"></param>
        /// <param name="lastName"></param>
        /// <param name="dob"></param>
        /// <returns></returns>
        string GetPseudoSsn(string firstName, string middle, string lastName, DateTime dob);

        /// <summary>
        /// Checks patient address
        /// </summary>
        /// <param name="entityId">Id of the patient.</param>
        /// <returns></returns>
        bool IsAddressComplete(string entityId);

        /// <summary>
        /// Checks whether employeer already exist.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool IsEmployerExist(string name, long entityId);

        /// <summary>
        /// Generates health record number(s) for the given patient. If a potent HRN
        /// already exists the method does nothing, returns false.
        /// </summary>
        /// <param name="patientId">Id for the target patient.</param>
        /// <param name="divisionId">Id of the target divison.</param>
        /// <returns>Returns true when the HRNs where successfully generated.</returns>
        bool GenerateHrn(long patientId, string divisionId);

        /// <summary>
        /// Gets the default race and ethnicity collection method, fetched immediately rather than
        /// as a proxy.
        /// </summary>
        RaceAndEthnicityCollectionMethod DefaultCollectionMethod();

        /// <summary>
        /// Update patient's gender
        /// </summary>
        /// <param name="patientId"></param>
        void ChangePatientGender(long patientId);

        /// <summary>
        /// Sets legal sex through a stored procedure. A null effectiveDate is sent as today. The
        /// string the procedure returns is passed back.
        /// </summary>
        string SetLegalSex(string patientId, string legalsex, string source, DateTime? effectiveDate, DateTime dateEntered);
        /// <summary>
        /// Sets gender identity through a stored procedure, passing dateEntered as a date only, and
        /// returns the procedure's result as a string.
        /// </summary>
        string SetGenderIdentity(string patientId, string genderidentity, string other, DateTime dateEntered);
        /// <summary>
        /// Sets sexual orientation through a stored procedure, passing dateEntered as a date only,
        /// and returns the procedure's result as a string.
        /// </summary>
        string SetSexualOrientation(string patientId, string sexualorientation, string other, DateTime dateEntered);
    }

    /// <summary>
    /// Gets a time value for a patient's record status by patient id.
    /// </summary>
    public interface IPatientRecordStatus
    {
         DateTime LastUpdatedBy(long patientId);
    }
}
