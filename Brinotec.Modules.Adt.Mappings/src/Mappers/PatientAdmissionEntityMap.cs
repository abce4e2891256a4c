using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    /// <summary>
    /// Reads the same PATIENT_MOVEMENT table as PatientTransferEntityMap; a row's type depends on
    /// which entity loads it, not on a discriminator.
    /// </summary>
    public class PatientAdmissionEntityMap : ClassMap<PatientAdmissionEntity>
    {
        public PatientAdmissionEntityMap()
		{
			Table("PATIENT_MOVEMENT");
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			Map(x => x.AdmissionDateTime).Column("DATETIME").CustomType(typeof(CacheDateTimeType));
			Map(x => x.ShortDiagnosis).Column("DIAGNOSIS_SHORT").CustomType(typeof(NullStringType));
			Map(x => x.AsihSequence).Column("ASIH_SEQUENCE");
			Map(x => x.ScheduledAdmission).Column("SCHEDULED_ADMISSION");
			Map(x => x.FacilityDirectoryExclusion).Column("FACILITY_DIRECTORY_EXCLUSION");
			Map(x => x.FacilityDirectoryTimeStamp).Column("FACILITY_DIRECTORY_TIME_STAMP").CustomType(typeof(CacheDateTimeType));
			Map(x => x.EnteredOn).Column("ENTERED_ON").CustomType(typeof(CacheDateTimeType));
			Map(x => x.LastEditedOn).Column("LAST_EDITED_ON").CustomType(typeof(CacheDateTimeType));
			Map(x => x.AdmissionCheckInMovement).Column("ADMISSIONCHECKIN_MOVEMENT");
			// Read-only, so NHibernate never writes this column; setting the property has no
			// effect on save.
			Map(x => x.DischargeCheckOutMovement).Column("DISCHARGECHECKOUT_MOVEMENT").ReadOnly();
			Map(x => x.Diagnosis).Column("DIAGNOSIS").CustomType(typeof(NullStringType));
			// NotFound.Ignore yields null instead of throwing when the referenced row is missing,
			// so each reference here may be null even with a non-empty column.
			References<MasMovementTransactionType>(x => x.Transaction).Column("TRANSACTION_02").NotFound.Ignore();
			References<ADTPatientEntity>(x => x.Patient).Column("PATIENT").NotFound.Ignore();
			References<FacilityMovementType>(x => x.TypeOfMovement).Column("TYPE_OF_MOVEMENT").NotFound.Ignore();
			References<Ward>(x => x.WardLocation).Column("WARD_LOCATION").NotFound.Ignore();
			References<RoomBed>(x => x.RoomBed).Column("ROOMBED").NotFound.Ignore();
			References<MasMovementType>(x => x.MasMovementType).Column("MAS_MOVEMENT_TYPE").NotFound.Ignore();
			References<Person>(x => x.FacilityDirectoryUser).Column("FACILITY_DIRECTORY_USER").NotFound.Ignore();
			References<Person>(x => x.EnteredBy).Column("ENTERED_BY").NotFound.Ignore();
			References<Person>(x => x.LastEditedBy).Column("LAST_EDITED_BY").NotFound.Ignore();
			References<AdmissionTypeUb04>(x => x.AdmissionTypeUb04).Column("ADMISSION_TYPEUB04").NotFound.Ignore();
			References<AdmissionSource>(x => x.AdmissionSourceUb04).Column("ADMISSION_SOURCEUB04").NotFound.Ignore();
			References<TransferFacility>(x => x.TransferFacility).Column("TRANSFER_FACILITY").NotFound.Ignore();
			
			// Transfers share the table and point back through ADMISSIONCHECKIN_MOVEMENT; the
			// Where filter drops the admission row itself, whose column refers to its own IEN.
			// Inverse means PatientTransferEntity.Admission, not this bag, writes the key, and
			// orphan deletes remove transfer rows dropped from the bag. The bag is ordered by time, then IEN, as the
			// views order a stay's movements, so its last transfer is the latest one.
			HasMany<PatientTransferEntity>(x => x.PatientTransfers).KeyColumn("ADMISSIONCHECKIN_MOVEMENT").Where("IEN != ADMISSIONCHECKIN_MOVEMENT").OrderBy("DATETIME, IEN").Inverse().Cascade.AllDeleteOrphan().LazyLoad().AsBag();
		}
    }
}
