/*
 * Maps transfer movements onto PATIENT_MOVEMENT, the table that admissions also use. A transfer
 * points at its admission's row through ADMISSIONCHECKIN_MOVEMENT. The Admission reference is the
 * owning side of the admission's inverse PatientTransfers bag, so it writes that column when a
 * transfer is saved. The remaining columns hold the movement's time, Cache-typed audit timestamps
 * and links to physicians, ward, bed, specialty, type and discharge status rows.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class PatientTransferEntityMap : ClassMap<PatientTransferEntity>
    {
        public PatientTransferEntityMap()
		{
			Table("PATIENT_MOVEMENT");
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			Map(x => x.TransferDateTime).Column("DATETIME").CustomType(typeof(CacheDateTimeType));
            Map(x => x.AsihSequence).Column("ASIH_SEQUENCE");
			Map(x => x.RelatedPhysicalMovement).Column("RELATED_PHYSICAL_MOVEMENT");
			Map(x => x.Diagnosis).Column("DIAGNOSIS");
			Map(x => x.EnteredOn).Column("ENTERED_ON").CustomType(typeof(CacheDateTimeType));
			Map(x => x.LastEditedOn).Column("LAST_EDITED_ON").CustomType(typeof(CacheDateTimeType));
			// REFERRING_PROVIDER is a plain string column here, not a Person link like the other
			// physician columns.
			Map(x => x.ReferringProvider).Column("REFERRING_PROVIDER").CustomType(typeof(NullStringType));
			
			// A transfer added only to the admission's bag gets no ADMISSIONCHECKIN_MOVEMENT
			// value, because that bag is inverse. This property must be set as well for the link
			// to be stored.
			References<PatientAdmissionEntity>(x => x.Admission).Column("ADMISSIONCHECKIN_MOVEMENT").NotFound.Ignore();
			References<MasMovementTransactionType>(x => x.Transaction).Column("TRANSACTION_02").NotFound.Ignore();
			References<ADTPatientEntity>(x => x.Patient).Column("PATIENT").NotFound.Ignore();
			References<FacilityMovementType>(x => x.TypeOfMovement).Column("TYPE_OF_MOVEMENT").NotFound.Ignore();
			References<Person>(x => x.PrimaryPhysician).Column("PRIMARY_PHYSICIAN").NotFound.Ignore();
			References<FacilityTreatingSpecialty>(x => x.FacilityTreatingSpecialty).Column("FACILITY_TREATING_SPECIALTY").NotFound.Ignore();
			References<RoomBed>(x => x.RoomBed).Column("ROOMBED").NotFound.Ignore();
			References<MasMovementType>(x => x.MasMovementType).Column("MAS_MOVEMENT_TYPE").NotFound.Ignore();
			References<Person>(x => x.AttendingPhysician).Column("ATTENDING_PHYSICIAN").NotFound.Ignore();
			References<Person>(x => x.EnteredBy).Column("ENTERED_BY").NotFound.Ignore();
			References<Person>(x => x.LastEditedBy).Column("LAST_EDITED_BY").NotFound.Ignore();
			References<Person>(x => x.AdmittingProvider).Column("ADMITTING_PROVIDER").NotFound.Ignore();
			References<Ward>(x => x.WardLocation).Column("WARD_LOCATION").NotFound.Ignore();
			References<DischargeStatus>(x => x.DischargeStatus).Column("DISCHARGE_STATUSUB04").NotFound.Ignore();
            References<TransferFacility>(x => x.TransferFacility).Column("TRANSFER_FACILITY").NotFound.Ignore();
		}
    }
}
