/*
 * Holds one set of ADT site parameters as an aggregate keyed by a long id: the division and the
 * clinic and day-surgery locations it is tied to, form defaults, day counts, bulletin switches,
 * date-tracking switches and optional time lengths. Every property has a public setter, but
 * SetupParameters writes the whole set in one call. Any argument a caller leaves at its default
 * overwrites the stored value, so a partial update has to pass the current values back in.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class GarralinAdtParametersEntity : AggregateRoot<long>
    {
        public virtual MedicalCenterDivision Division { get; set; }
        public virtual HospitalLocation AdmissionRequestClinic { get; set; }
        public virtual AdtForms ClinicalRecordBriefFormat { get; set; }
        public virtual FinalASheetDefault FinalASheetDefault { get; set; }
        public virtual HospitalLocation DaySurgeryHospitalLocation { get; set; }
        public virtual int DaysToDelinquency { get; set; }
        public virtual int CensusLockoutDays { get; set; }
        /// <summary>
        /// Null means no minimum age is set; SetupParameters stores null both for a null argument
        /// and for 0, so 0 is never kept here by that path.
        /// </summary>
        public virtual int? MinimumAgeForAdultPatients { get; set; }
        public virtual bool RequestChartAtAdmission { get; set; }
        public virtual bool UseLocatorCards { get; set; }
        public virtual bool CreateIncompleteChartAtDischarge { get; set; }
        public virtual bool BillPrepTracked { get; set; }
        public virtual bool TransferInBulletin { get; set; }
        public virtual bool AdmitAfterDischargeBulletin { get; set; }
        public virtual bool ReadmissionBulletin { get; set; }
        public virtual bool ReadmitWithin24HoursBulletin { get; set; }
        /// <summary>
        /// Each bulletin flag is a plain switch copied straight from the matching SetupParameters
        /// argument; nothing in this class reads or combines them.
        /// </summary>
        public virtual bool Admission24HoursBulletin { get; set; }
        public virtual bool AdmissionDeletedBulletin { get; set; }
        public virtual bool IcuTransferBulletin { get; set; }
        public virtual bool ReturnToIcuBulletin { get; set; }
        public virtual bool TransferOutBulletin { get; set; }
        public virtual bool AmaDischargeBulletin { get; set; }
        public virtual bool InpatientDeathBulletin { get; set; }
        public virtual bool DaySurgeryPatientsInIce { get; set; }
        /// <summary>
        /// Spelled Recieved here but fed from the parameter dateChartReceivedInIce in
        /// SetupParameters, so a search by either spelling finds only one side of the mapping.
        /// </summary>
        public virtual bool DateChartRecievedInIce { get; set; }
        public virtual bool DateChartTaggedUsedInIce { get; set; }
        public virtual bool DateInsuranceIdentified { get; set; }
        public virtual bool ReadyToCodeDateInIce { get; set; }
        public virtual bool DateChartCodedUsedInIce { get; set; }
        public virtual bool DateBillPrepUsedInIce { get; set; }
        public virtual bool DateBilledUsedInIce { get; set; }
        /// <summary>
        /// The three time lengths are nullable and stored as given, so both null and 0 can be kept,
        /// unlike the minimum age.
        /// </summary>
        public virtual int? TimeLengthOfReadmission { get; set; }
        public virtual int? TimeLengthForAdmitDs { get; set; }
        public virtual int? TimeLengthForReturnToIcu { get; set; }

        /// <summary>
        /// Takes one argument per property, in nearly the property order, and overwrites the whole
        /// parameter set. Nothing is validated, so null locations, null forms or negative day
        /// counts are stored as passed.
        /// </summary>
        public virtual void SetupParameters
            (
             MedicalCenterDivision division,
             HospitalLocation admissionRequestClinic,
             AdtForms clinicalRecordBriefFormat,
             FinalASheetDefault finalASheetDefault,
             HospitalLocation daySurgeryHospitalLocation,
             int daysToDelinquency,
             int censusLockoutDays,
             int? minAgeForAdultPatients,
             bool requestChartAtAdmission,
             bool useLocatorCards,
             bool createIncompleteChartAtDischarge,
             bool billPrepTracked,
             bool transferInBulletin,
             bool admitAfterDischargeBulletin,
             bool readmissionBulletin,
             bool readmitWithin24HoursBulletin,
             bool admission24HoursBulletin,
             bool admissionDeletedBulletin,
             bool icuTransferBulletin,
             bool returnToIcuBulletin,
             bool transferOutBulletin,
             bool amaDischargeBulletin,
             bool inpatientDeathBulletin,
             bool daySurgeryPatientsInIce,
             bool dateChartReceivedInIce,
             bool dateChartTaggedUsedInIce,
             bool dateInsuranceIdentified,
             bool readyToCodeDateInIce,
             bool dateChartCodedUsedInIce,
             bool dateBillPrepUsedInIce,
             bool dateBilledUsedInIce,
             int? timeLengthOfReadmission,
             int? timeLengthForAdmitDs,
             int? timeLengthForReturnToIcu
            )
        {
            Division = division;
            AdmissionRequestClinic = admissionRequestClinic;
            ClinicalRecordBriefFormat = clinicalRecordBriefFormat;
            FinalASheetDefault = finalASheetDefault;
            DaySurgeryHospitalLocation = daySurgeryHospitalLocation;
            DaysToDelinquency = daysToDelinquency;
            CensusLockoutDays = censusLockoutDays;
            // Lifted comparison: null != 0 is true, so a null argument stays null, while 0 is
            // turned into null; for example 18 is stored as 18, and both 0 and null are stored as
            // null.
            MinimumAgeForAdultPatients = minAgeForAdultPatients != 0 ? minAgeForAdultPatients : null;
            UseLocatorCards = useLocatorCards;
            RequestChartAtAdmission = requestChartAtAdmission;
            UseLocatorCards = UseLocatorCards;
            CreateIncompleteChartAtDischarge = createIncompleteChartAtDischarge;
            BillPrepTracked = billPrepTracked;
            TransferInBulletin = transferInBulletin;
            AdmitAfterDischargeBulletin = admitAfterDischargeBulletin;
            ReadmissionBulletin = readmissionBulletin;
            ReadmitWithin24HoursBulletin = readmitWithin24HoursBulletin;
            Admission24HoursBulletin = admission24HoursBulletin;
            AdmissionDeletedBulletin = admissionDeletedBulletin;
            IcuTransferBulletin = icuTransferBulletin;
            ReturnToIcuBulletin = returnToIcuBulletin;
            TransferOutBulletin = transferOutBulletin;
            AmaDischargeBulletin = amaDischargeBulletin;
            InpatientDeathBulletin = inpatientDeathBulletin;
            DaySurgeryPatientsInIce = daySurgeryPatientsInIce;
            DateChartRecievedInIce = dateChartReceivedInIce;
            DateChartTaggedUsedInIce = dateChartTaggedUsedInIce;
            DateInsuranceIdentified = dateInsuranceIdentified;
            ReadyToCodeDateInIce = readyToCodeDateInIce;
            DateChartCodedUsedInIce = dateChartCodedUsedInIce;
            DateBillPrepUsedInIce = dateBillPrepUsedInIce;
            DateBilledUsedInIce = dateBilledUsedInIce;
            // Copied without the zero-to-null step used for the minimum age, so a 0 here stays 0.
            TimeLengthOfReadmission = timeLengthOfReadmission;
            TimeLengthForAdmitDs = timeLengthForAdmitDs;
            TimeLengthForReturnToIcu = timeLengthForReturnToIcu;

        }
    }
}
