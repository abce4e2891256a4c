/*
 * Settings for one division, keyed by a long ID. They cover chart requests and locator cards at
 * admission, incomplete charts at discharge, delinquency and census lockout days, and the adult
 * age threshold. They also include a day-surgery location, on/off switches for admission,
 * transfer, discharge and death bulletins, and flags for which chart and billing dates are used in
 * Ice.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;
    using Brinotec.Common.Models;

    public class GarralinAdtParameters : Model<long>
    {
        #region Properties

        /// <summary>
        /// Division points to a MedicalCenterDivision, while AdtMedicalCenterDivision holds a
        /// Parameters object; nothing here links the two directions.
        /// </summary>
        public MedicalCenterDivision Division { get; set; }
        public bool RequestChartAtAdmission { get; set; }
        public HospitalLocation AdmissionRequestClinic { get; set; }
        public bool UseLocatorCards { get; set; }
        public AdtForms ClinicalRecordBriefFormat { get; set; }
        public FinalASheetDefault FinalASheetDefault { get; set; }
        public bool CreateIncompleteChartAtDischarge { get; set; }
        /// <summary>
        /// This and the other plain int settings read 0 when unset.
        /// </summary>
        public int DaysToDelinquency { get; set; }
        public bool BillPrepTracked { get; set; }
        public int CensusLockoutDays { get; set; }
        public int MinimumAgeForAdultPatients { get; set; }
        public HospitalLocation DaySurgeryHospitalLocation { get; set; }
        public bool TransferInBulletin { get; set; }
        public bool AdmitAfterDischargeBulletin { get; set; }
        public bool ReadmissionBulletin { get; set; }
        public bool ReadmitWithin24HoursBulletin { get; set; }
        public bool Admission24HoursBulletin { get; set; }
        public bool AdmissionDeletedBulletin { get; set; }
        public bool IcuTransferBulletin { get; set; }
        public bool ReturnToIcuBulletin { get; set; }
        public bool TransferOutBulletin { get; set; }
        public bool AmaDischargeBulletin { get; set; }
        public bool InpatientDeathBulletin { get; set; }
        public bool DaySurgeryPatientsInIce { get; set; }
        public bool DateChartRecievedInIce { get; set; }
        public bool DateChartTaggedUsedInIce { get; set; }
        public bool DateInsuranceIdentified { get; set; }
        public bool ReadyToCodeDateInIce { get; set; }
        public bool DateChartCodedUsedInIce { get; set; }
        public bool DateBillPrepUsedInIce { get; set; }
        public bool DateBilledUsedInIce { get; set; }
        /// <summary>
        /// These three are nullable, so an unset value is null rather than the 0 that
        /// DaysToDelinquency or CensusLockoutDays would hold.
        /// </summary>
        public int? TimeLengthOfReadmission { get; set; }
        public int? TimeLengthForAdmitDs { get; set; }
        public int? TimeLengthForReturnToIcu { get; set; }

        #endregion Properties
    }
}
