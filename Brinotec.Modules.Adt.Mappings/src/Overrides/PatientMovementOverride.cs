/*
 * Maps the PatientMovement model onto the PATIENT_MOVEMENT table by overriding Fluent NHibernate's
 * automapping conventions. The automapper calls Override while it builds the PatientMovement
 * mapping. Each call on mapper replaces the automapped table, identifier, column name or type for
 * one member. Scalar properties are grouped by how their values are converted: plain columns,
 * ZeroOneType flags, and two date custom types. Related rows are many-to-one references that
 * tolerate keys with no matching row.
 */
using Brinotec.Infrastructure.NHIbernateExtensions;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class PatientMovementOverride : IAutoMappingOverride<Shared.Models.PatientMovement>
    {
        public void Override(AutoMapping<Shared.Models.PatientMovement> mapper)
        {
            // The explicit table name replaces the one the automapper would derive from the class
            // name.
            mapper.Table("PATIENT_MOVEMENT");
            // The identifier is read from RowId rather than a column named after the ID property,
            // so identity lookups and joins to this entity use that column.
            mapper.Id(x => x.ID).Column("RowId");
            // Datetime uses CacheDateTimeType, while the date columns further down use
            // CacheDateType, so moving a property between them changes how its column is read and
            // written.
            mapper.Map(x => x.Datetime).Column("DATETIME").CustomType<CacheDateTimeType>();
            mapper.Map(x => x.VisitFileEntry).Column("VISIT_FILE_ENTRY");
            // Each of these seven flag properties goes through ZeroOneType rather than
            // NHibernate's default conversion, so the stored format is whatever that type reads
            // and writes.
            mapper.Map(x => x.AdmittedForScCondition).Column("ADMITTED_FOR_SC_CONDITION").CustomType<ZeroOneType>();
            mapper.Map(x => x.ScheduledAdmission).Column("SCHEDULED_ADMISSION").CustomType<ZeroOneType>();
            mapper.Map(x => x.FacilityDirectoryExclusion).Column("FACILITY_DIRECTORY_EXCLUSION").CustomType<ZeroOneType>();
            mapper.Map(x => x.OdsAtAdmission).Column("ODS_AT_ADMISSION").CustomType<ZeroOneType>();
            mapper.Map(x => x.NonVaFacility).Column("NONVA_FACILITY").CustomType<ZeroOneType>();
            mapper.Map(x => x.AtVaExpense).Column("AT_VA_EXPENSE").CustomType<ZeroOneType>();
            mapper.Map(x => x.DisplacedForOdsPatient).Column("DISPLACED_FOR_ODS_PATIENT	").CustomType<ZeroOneType>();
            // Members without CustomType use NHibernate's default type for the property, so only
            // the column name is overridden.
            mapper.Map(x => x.Diagnosis).Column("DIAGNOSIS");
            mapper.Map(x => x.AsihSequence).Column("ASIH_SEQUENCE");
            mapper.Map(x => x.DmmsEpisodeNumber).Column("DMMS_EPISODE_NUMBER");
            mapper.Map(x => x.LodgingComments).Column("LODGING_COMMENTS");
            mapper.Map(x => x.ExcludeFromFacilityDirector).Column("EXCLUDE_FROM_FACILITY_DIR");
            mapper.Map(x => x.PtfMovementNumber).Column("PTF_MOVEMENT_NUMBER");
            mapper.Map(x => x.NextPtfMovement).Column("NEXT_PTF_MOVEMENT");
            mapper.Map(x => x.LengthOfStay).Column("LENGTH_OF_STAY");
            mapper.Map(x => x.PassDays).Column("PASS_DAYS");
            mapper.Map(x => x.DaysAbsent).Column("DAYS_ABSENT");
            mapper.Map(x => x.AsihDays).Column("ASIH_DAYS");

            mapper.Map(x => x.AbsenceReturnDate).Column("ABSENCE_RETURN_DATE").CustomType<CacheDateType>();
            mapper.Map(x => x.FacilityDirectoryTimeStamp).Column("FACILITY_DIRECTORY_TIME_STAMP").CustomType<CacheDateType>();
            mapper.Map(x => x.IrtBackgroundJobRun).Column("IRT_BACKGROUND_JOB_RUN").CustomType<CacheDateType>();
            mapper.Map(x => x.EnteredOn).Column("ENTERED_ON").CustomType<CacheDateType>();
            mapper.Map(x => x.OriginalAdmissionDate).Column("ORIGINAL_ADMISSION_DATE").CustomType<CacheDateType>();
            mapper.Map(x => x.VaCostToTravel).Column("VA_COST_TO_TRAVEL");
            mapper.Map(x => x.ReferringProvider).Column("REFERRING_PROVIDER");
            mapper.Map(x => x.WardAtDischarge).Column("WARD_AT_DISCHARGE");
            mapper.Map(x => x.EstimatedLengthOfStay).Column("ESTIMATED_LENGTH_OF_STAY");
            // These movement links are mapped as plain values rather than References, so the
            // property holds the raw column value and no related row is loaded.
            mapper.Map(x => x.AdmissionOrCheckinMovement).Column("ADMISSIONCHECKIN_MOVEMENT");
            mapper.Map(x => x.AsihAdmission).Column("ASIH_ADMISSION");
            mapper.Map(x => x.DischargeOrCheckoutMovement).Column("DISCHARGECHECKOUT_MOVEMENT");
            mapper.Map(x => x.AsihTransfer).Column("ASIH_TRANSFER");
            mapper.Map(x => x.RelatedPhysicalMovement).Column("RELATED_PHYSICAL_MOVEMENT");

            // Each reference uses NotFound.Ignore: when the key in the column matches no row in
            // the referenced table, NHibernate leaves the property null instead of throwing, so
            // callers must check for null even when the column holds a value.
            mapper.References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            mapper.References(x => x.Transaction).Column("TRANSACTION_02").NotFound.Ignore();
            mapper.References(x => x.TypeOfMovement).Column("TYPE_OF_MOVEMENT").NotFound.Ignore();
            mapper.References(x => x.TransferFacility).Column("TRANSFER_FACILITY").NotFound.Ignore();
            mapper.References(x => x.WardLocation).Column("WARD_LOCATION").NotFound.Ignore();
            mapper.References(x => x.RoomBed).Column("ROOMBED").NotFound.Ignore();
            mapper.References(x => x.PrimaryCarePhysician).Column("PRIMARY_PHYSICIAN").NotFound.Ignore();
            mapper.References(x => x.FacilityTreatingSpecialty).Column("FACILITY_TREATING_SPECIALTY").NotFound.Ignore();
            mapper.References(x => x.AdmittingRegulation).Column("ADMITTING_REGULATION").NotFound.Ignore();
            mapper.References(x => x.MasMovementType).Column("MAS_MOVEMENT_TYPE").NotFound.Ignore();
            mapper.References(x => x.AttendingPhysician).Column("ATTENDING_PHYSICIAN").NotFound.Ignore();
            mapper.References(x => x.ReasonForLodging).Column("REASON_FOR_LODGING").NotFound.Ignore();
            mapper.References(x => x.FacilityDirectoryUser).Column("FACILITY_DIRECTORY_USER").NotFound.Ignore();
            mapper.References(x => x.EnteredBy).Column("ENTERED_BY").NotFound.Ignore();
            mapper.References(x => x.LastEditedBy).Column("LAST_EDITED_BY").NotFound.Ignore();
            mapper.References(x => x.AdmittingProvider).Column("ADMITTING_PROVIDER").NotFound.Ignore();
            // Column names here do not follow the property names, as AdmissionSource reads
            // ADMISSION_SOURCEUB04, so each string must match the table exactly.
            mapper.References(x => x.AdmissionSource).Column("ADMISSION_SOURCEUB04").NotFound.Ignore();
            mapper.References(x => x.PtfPurgeStatus).Column("PTF_PURGE_STATUS").NotFound.Ignore();
            mapper.References(x => x.Disposition).Column("DISPOSITION").NotFound.Ignore();
            mapper.References(x => x.AdmissionType).Column("ADMISSION_TYPEUB04").NotFound.Ignore();
        }
    }
}
