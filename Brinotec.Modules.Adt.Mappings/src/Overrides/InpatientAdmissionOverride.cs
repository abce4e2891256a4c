/*
 * Maps InpatientAdmission onto PATIENT_MOVEMENT and loads only admission rows. It converts dates
 * and flags through custom types and reads two discharge details by subquery. Lookups are
 * references that tolerate missing targets, the stay's movements are a lazily loaded collection,
 * and the entity is mapped read-only.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;


namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class InpatientAdmissionOverride : IAutoMappingOverride<InpatientAdmission>
    {
        public void Override(AutoMapping<InpatientAdmission> mapper)
        {
            mapper.Table("PATIENT_MOVEMENT");

            // Every movement row of a stay stores the admission row's id in
            // ADMISSIONCHECKIN_MOVEMENT, and the admission row stores its own id there. This
            // filter therefore keeps only admission rows and hides the stay's other movements from
            // InpatientAdmission queries.
            mapper.Where("ROWID = ADMISSIONCHECKIN_MOVEMENT");

            mapper.Id(x => x.ID).Column("RowId");

            mapper
            .Map(x => x.Datetime)
            .Column("DATETIME")
            .CustomType<CacheDateTimeType>();

            mapper
            .Map(x => x.ScheduledAdmission)
            .Column("SCHEDULED_ADMISSION")
            .CustomType<ZeroOneType>();

            mapper
            .Map(x => x.FacilityDirectoryExclusion)
            .Column("FACILITY_DIRECTORY_EXCLUSION")
            .CustomType<ZeroOneType>();

            mapper
            .Map(x => x.ShortDiagnosis)
            .Column("DIAGNOSIS_SHORT");

            mapper
            .Map(x => x.EnteredOn)
            .Column("ENTERED_ON")
            .CustomType<CacheDateType>();

            mapper
            .Map(x => x.PassDays)
            .Column("PASS_DAYS");

            mapper
            .Map(x => x.AsihDays)
            .Column("ASIH_DAYS");

            mapper
            .Map(x => x.LengthOfStay)
            .Column("LENGTH_OF_STAY");

            mapper
            .Map(x => x.DischargeCheckOutMovement)
            .Column("DISCHARGECHECKOUT_MOVEMENT");

            mapper
            .Map(x => x.DischargeDateTime)
            .Column("DISCHARGECHECKOUT_MOVEMENT_DATETIME")
            .CustomType<CacheDateTimeType>();

            mapper
            .Map(x => x.RoomBed)
            .Column("ROOMBED");

            // The unqualified DISCHARGECHECKOUT_MOVEMENT refers to the outer admission row, so the
            // subquery reads the linked discharge row. If there is no discharge yet, it returns
            // null. Formula properties are never written back.
            mapper
            .Map(x => x.WardAtDischarge)
            .Formula("(Select pm.WARD_AT_DISCHARGE From bmw.PATIENT_MOVEMENT pm Where pm.ROWID = DISCHARGECHECKOUT_MOVEMENT)");

            mapper
            .Map(x => x.TransferFacility)
            .Formula("(Select pm.Transfer_Facility_Name From bmw.PATIENT_MOVEMENT pm Where pm.ROWID = DISCHARGECHECKOUT_MOVEMENT)");

            // With NotFound.Ignore, a column value that points at no existing row loads as a null
            // reference instead of raising an error. The same holds for every reference below.
            mapper.References(x => x.Patient)
            .Column("PATIENT")
            .NotFound.Ignore();

            mapper.References(x => x.TypeOfMovement)
            .Column("TYPE_OF_MOVEMENT")
            .NotFound.Ignore();

            mapper.References(x => x.WardLocation)
            .Column("WARD_LOCATION")
            .NotFound.Ignore();

            mapper.References(x => x.EnteredBy)
            .Column("ENTERED_BY")
            .NotFound.Ignore();

            mapper.References(x => x.LastEditedBy)
            .Column("LAST_EDITED_BY")
            .NotFound.Ignore();

            mapper.References(x => x.AdmissionSource)
            .Column("ADMISSION_SOURCEUB04")
            .NotFound.Ignore();

            mapper.References(x => x.AdmissionType)
            .Column("ADMISSION_TYPEUB04")
            .NotFound.Ignore();

            // NHibernate neither reads nor writes these properties, so their values must be set
            // outside this mapping.
            mapper.IgnoreProperty(x => x.CurrentAttendingPhysician);
            mapper.IgnoreProperty(x => x.CurrentFacilityTreatingSpecialty);
            mapper.IgnoreProperty(x => x.CurrentWardLocation);
            mapper.IgnoreProperty(x => x.CurrentRoomBed);
            mapper.IgnoreProperty(x => x.AttendingPhysicianOnAdmission);
            mapper.IgnoreProperty(x => x.AdmittingProviderOnAdmission);
            mapper.IgnoreProperty(x => x.ReferringProvider);
            mapper.IgnoreProperty(x => x.DiagnosisOnAdmission);
            mapper.IgnoreProperty(x => x.FacilityTreatingSpecialtyOnAdmission);
            mapper.IgnoreProperty(x => x.RoomBedName);
            mapper.IgnoreProperty(x => x.DischargeType);
            mapper.IgnoreProperty(x => x.DischargeTypeId);

            // The collection matches each row's ADMISSIONCHECKIN_MOVEMENT to this row's id, so it
            // also includes the admission row itself. In SQL, rows whose TRANSACTION_02 is NULL
            // also fail the != 1 test. The camel-case backing field is filled on first access,
            // which needs an open session.
            mapper.HasMany(x => x.InpatientMovements)
            .Table("PATIENT_MOVEMENT")
            .KeyColumn("ADMISSIONCHECKIN_MOVEMENT")
            .Where("TRANSACTION_02 != 1")
            .Access.CamelCaseField()
            .LazyLoad();

            // Loaded instances are not tracked for updates, so changes to them are never flushed
            // to PATIENT_MOVEMENT.
            mapper.ReadOnly();
        }
    }
}
