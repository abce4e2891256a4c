/*
 * Hospitalization keyed by a long ID. It records discharge date, length of stay, patient,
 * admitting and discharge services and types, consults, transfer destination and admitting
 * diagnosis. It also holds billing and release flags, UB-92 admission, source and discharge-status
 * codes, and approval details.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using System;
    using Brinotec.Common;
    using Brinotec.Common.Models;

    public class Hospitalization : Model<long>
    {
        #region Properties

        /// <summary>
        /// This value is non-nullable, so a record without a discharge date still holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DateOfDischarge { get; set; }
        public int? LengthOfStay { get; set; }
        public Patient Patient { get; set; }
        public FacilityTreatingSpecialty AdmittingService { get; set; }
        public FacilityTreatingSpecialty DischargeService { get; set; }
        /// <summary>
        /// Both AdmissionType and DischargeType use FacilityMovementType, which carries its own
        /// TransactionType and MovementType.
        /// </summary>
        public FacilityMovementType AdmissionType { get; set; }
        public FacilityMovementType DischargeType { get; set; }
        public int? NumberOfConsults { get; set; }
        public TransferFacility TransferredTo { get; set; }
        public bool? MedicareRelease { get; set; }
        public IcdDiagnosis AdmittingDiagnosis { get; set; }
        public bool? AssignmentOfBenefits { get; set; }
        public Person OverrideAcceptGarralinInptEdit { get; set; }
        public bool? CodingIncomplete { get; set; }
        public DateTime? DischargePlanInitiationDate { get; set; }
        public HospitalizationAdmissionTypeUb92 AdmissionTypeUb92 { get; set; }
        public AdmissionSource AdmissionSourceUb92 { get; set; }
        public PatientStatusCodeNubc DischargeStatusUb92 { get; set; }
        public HospitalizationProApprovalCode ProApprovalCode { get; set; }
        public bool? BillingReleaseFlag { get; set; }
        public string ProAuthorizingNumber { get; set; }

        #endregion Properties
    }
}
