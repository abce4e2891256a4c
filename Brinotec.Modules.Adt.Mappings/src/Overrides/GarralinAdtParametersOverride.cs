/*
 * Configures how FluentNHibernate automapping persists GarralinAdtParameters. It names the table
 * and key column, then binds each property to an explicit column in one of three ways: as a
 * many-to-one reference, as a plain value, or as a value converted through ZeroOneType. Because
 * the class implements IAutoMappingOverride, these settings are applied on top of the automapping
 * conventions for that entity rather than replacing the whole mapping.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    /// <summary>
    /// Maps the per-division ADT parameter settings row from GARRALIN_ADT_PARAMETERS.
    /// </summary>
    public class GarralinAdtParametersOverride : IAutoMappingOverride<GarralinAdtParameters>
    {
        /// <summary>
        /// Automapping calls this with the mapping for GarralinAdtParameters. Every column name is
        /// given explicitly, so renaming a property here needs no schema change, while dropping a
        /// Column call would fall back to the column name derived by convention.
        /// </summary>
        public void Override(AutoMapping<GarralinAdtParameters> mapper)
        {
            mapper.Table("GARRALIN_ADT_PARAMETERS");

            // The ID property is the identifier and is read from the IEN column.
            mapper.Id(x => x.ID).Column("IEN");

            // NotFound.Ignore makes NHibernate load a null Division, instead of throwing, when
            // NAME holds a value with no matching row; every reference below uses the same
            // setting.
            mapper.References(x => x.Division).Column("NAME").NotFound.Ignore();
            // Flag columns are converted through the custom ZeroOneType rather than the default
            // mapping for the property type.
            mapper.Map(x => x.RequestChartAtAdmission).Column("REQUEST_CHART_AT_ADMISSION").CustomType<ZeroOneType>();
            mapper.References(x => x.AdmissionRequestClinic).Column("ADMISSION_REQUEST_CLINIC").NotFound.Ignore();
            mapper.Map(x => x.UseLocatorCards).Column("USE_LOCATOR_CARDS").CustomType<ZeroOneType>();
            mapper.References(x => x.ClinicalRecordBriefFormat).Column("CLINICAL_RECORD_BRIEF_FORMAT").NotFound.Ignore();
            mapper.References(x => x.FinalASheetDefault).Column("FINAL_A_SHEET_DEFAULT").NotFound.Ignore();
            mapper.Map(x => x.CreateIncompleteChartAtDischarge).Column("CREATE_IC_AT_DISCHARGE").CustomType<ZeroOneType>();
            // Count columns such as this one have no custom type, so NHibernate takes the type
            // from the property.
            mapper.Map(x => x.DaysToDelinquency).Column("DAYS_TO_DELINQUENCY");
            mapper.Map(x => x.BillPrepTracked).Column("BILL_PREP_TRACKED").CustomType<ZeroOneType>();
            mapper.Map(x => x.CensusLockoutDays).Column("CENSUS_LOCKOUT_DAYS");
            mapper.Map(x => x.MinimumAgeForAdultPatients).Column("MINIMUM_AGE_FOR_ADULT_PATIENTS");
            // Like the other references, DAY_SURGERY_HOSP_LOCATION holds the key of the referenced
            // row, which NHibernate joins on when loading DaySurgeryHospitalLocation.
            mapper.References(x => x.DaySurgeryHospitalLocation).Column("DAY_SURGERY_HOSP_LOCATION").NotFound.Ignore();
            mapper.Map(x => x.TransferInBulletin).Column("TRANSFER_IN_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.AdmitAfterDischargeBulletin).Column("ADMIT_AFTER_DS_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.ReadmissionBulletin).Column("READMISSION_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.ReadmitWithin24HoursBulletin).Column("READMIT_WITHIN_24HRS_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.Admission24HoursBulletin).Column("ADMISSION_24_HRS_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.AdmissionDeletedBulletin).Column("ADMISSION_DELETED_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.IcuTransferBulletin).Column("ICU_TRANSFER_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.ReturnToIcuBulletin).Column("RETURN_TO_ICU_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.TransferOutBulletin).Column("TRANSFER_OUT_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.AmaDischargeBulletin).Column("AMA_DISCHARGE_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.InpatientDeathBulletin).Column("INPATIENT_DEATH_BULLETIN").CustomType<ZeroOneType>();
            mapper.Map(x => x.DaySurgeryPatientsInIce).Column("DAY_SURGERY_PATIENTS_IN_ICE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DateChartRecievedInIce).Column("DATE_CHART_RECEIVED_IN_ICE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DateChartTaggedUsedInIce).Column("DATE_CHART_TAGGED_USED_IN_ICE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DateInsuranceIdentified).Column("DATE_INSURANCE_IDENTIFIED").CustomType<ZeroOneType>();
            mapper.Map(x => x.ReadyToCodeDateInIce).Column("READY_TO_CODE_DATE_IN_ICE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DateChartCodedUsedInIce).Column("DATE_CHART_CODED_USED_IN_ICE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DateBillPrepUsedInIce).Column("DATE_BILL_PREP_USED_IN_ICE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DateBilledUsedInIce).Column("DATE_BILLED_USED_IN_ICE").CustomType<ZeroOneType>();
        }
    }
}
