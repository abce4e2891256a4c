/*
 * Tells NHibernate how to load and save GarralinAdtParametersEntity rows in the
 * GARRALIN_ADT_PARAMETERS table. The constructor only registers mappings when FluentNHibernate
 * builds its configuration, so nothing here runs per query. Five properties are many-to-one
 * references to other mapped entities, and each one tolerates keys that have no matching row. Most
 * of the remaining columns are converted through ZeroOneType from the infrastructure extensions.
 * The six plain mappings use NHibernate's default conversion for their property types. Column
 * names here differ from the property names, so a rename on either side must be mirrored in this
 * map.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    /// <summary>
    ///     The garralin adt parameters entity map.
    /// </summary>
    public class GarralinAdtParametersEntityMap : ClassMap<GarralinAdtParametersEntity>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GarralinAdtParametersEntityMap" /> class.
        /// </summary>
        public GarralinAdtParametersEntityMap()
        {
            Table("GARRALIN_ADT_PARAMETERS");

            // IEN is an identity column, so the database assigns it on insert and NHibernate reads
            // it back afterwards. A new entity is treated as unsaved only while its Id still holds
            // the unsaved value.
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            // The Division reference is stored in the column called NAME. NotFound.Ignore means a
            // NAME value with no matching row loads Division as null instead of throwing when the
            // row is read.
            References(x => x.Division).Column("NAME").NotFound.Ignore();
            // This and the next three references follow the same rule as Division. For example, an
            // ADMISSION_REQUEST_CLINIC key that no clinic row has gives AdmissionRequestClinic ==
            // null, so callers must check for null.
            References(x => x.AdmissionRequestClinic).Column("ADMISSION_REQUEST_CLINIC").NotFound.Ignore();
            References(x => x.ClinicalRecordBriefFormat).Column("CLINICAL_RECORD_BRIEF_FORMAT").NotFound.Ignore();
            References(x => x.FinalASheetDefault).Column("FINAL_A_SHEET_DEFAULT").NotFound.Ignore();
            References(x => x.DaySurgeryHospitalLocation).Column("DAY_SURGERY_HOSP_LOCATION").NotFound.Ignore();
            // ZeroOneType does the conversion in both directions for this column and every later
            // column that names it. Changing one of these properties' types must stay compatible
            // with ZeroOneType.
            Map(x => x.RequestChartAtAdmission).Column("REQUEST_CHART_AT_ADMISSION").CustomType<ZeroOneType>();
            Map(x => x.UseLocatorCards).Column("USE_LOCATOR_CARDS").CustomType<ZeroOneType>();
            Map(x => x.CreateIncompleteChartAtDischarge).Column("CREATE_IC_AT_DISCHARGE").CustomType<ZeroOneType>();
            Map(x => x.DaysToDelinquency).Column("DAYS_TO_DELINQUENCY");
            Map(x => x.BillPrepTracked).Column("BILL_PREP_TRACKED").CustomType<ZeroOneType>();
            Map(x => x.CensusLockoutDays).Column("CENSUS_LOCKOUT_DAYS");
            Map(x => x.MinimumAgeForAdultPatients).Column("MINIMUM_AGE_FOR_ADULT_PATIENTS");
            Map(x => x.TransferInBulletin).Column("TRANSFER_IN_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.AdmitAfterDischargeBulletin).Column("ADMIT_AFTER_DS_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.ReadmissionBulletin).Column("READMISSION_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.ReadmitWithin24HoursBulletin).Column("READMIT_WITHIN_24HRS_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.Admission24HoursBulletin).Column("ADMISSION_24_HRS_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.AdmissionDeletedBulletin).Column("ADMISSION_DELETED_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.IcuTransferBulletin).Column("ICU_TRANSFER_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.ReturnToIcuBulletin).Column("RETURN_TO_ICU_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.TransferOutBulletin).Column("TRANSFER_OUT_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.AmaDischargeBulletin).Column("AMA_DISCHARGE_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.InpatientDeathBulletin).Column("INPATIENT_DEATH_BULLETIN").CustomType<ZeroOneType>();
            Map(x => x.DaySurgeryPatientsInIce).Column("DAY_SURGERY_PATIENTS_IN_ICE").CustomType<ZeroOneType>();
            Map(x => x.DateChartRecievedInIce).Column("DATE_CHART_RECEIVED_IN_ICE").CustomType<ZeroOneType>();
            Map(x => x.DateChartTaggedUsedInIce).Column("DATE_CHART_TAGGED_USED_IN_ICE").CustomType<ZeroOneType>();
            Map(x => x.DateInsuranceIdentified).Column("DATE_INSURANCE_IDENTIFIED").CustomType<ZeroOneType>();
            Map(x => x.ReadyToCodeDateInIce).Column("READY_TO_CODE_DATE_IN_ICE").CustomType<ZeroOneType>();
            Map(x => x.DateChartCodedUsedInIce).Column("DATE_CHART_CODED_USED_IN_ICE").CustomType<ZeroOneType>();
            Map(x => x.DateBillPrepUsedInIce).Column("DATE_BILL_PREP_USED_IN_ICE").CustomType<ZeroOneType>();
            Map(x => x.DateBilledUsedInIce).Column("DATE_BILLED_USED_IN_ICE").CustomType<ZeroOneType>();
            // This and the next two time-length columns are plain mappings, like the day counts
            // above.
            Map(x => x.TimeLengthOfReadmission).Column("TIME_LENGTH_OF_READMISSION");
            Map(x => x.TimeLengthForAdmitDs).Column("TIME_LENGTH_FOR_ADMIT_DS");
            Map(x => x.TimeLengthForReturnToIcu).Column("TIME_LENGTH_FOR_RETURN_TO_ICU");
        }
    }
}
