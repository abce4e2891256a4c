/*
 * Maps the patient entity onto VA_PATIENT. It has a database-generated IEN key, links to its
 * current stay, room, condition, specialty and physicians, and a lazy bag of admissions found by
 * their PATIENT column.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class ADTPatientEntityMap : ClassMap<ADTPatientEntity>
    {
        public ADTPatientEntityMap()
		{
			Table("VA_PATIENT");
			Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
			// NotFound.Ignore on each link loads a key with no matching row as null instead of
			// failing.
			References<PatientAdmissionEntity>(x => x.CurrentAdmission).Column("CURRENT_ADMISSION").NotFound.Ignore();
			References<PatientTransferEntity>(x => x.CurrentMovement).Column("CURRENT_MOVEMENT").NotFound.Ignore();
			References<RoomBed>(x => x.CurrentRoom).Column("CURRENT_ROOM").NotFound.Ignore();
			References<Condition>(x => x.Condition).Column("CONDITION").NotFound.Ignore();
			References<FacilityTreatingSpecialty>(x => x.TreatingSpecialty).Column("TREATING_SPECIALTY").NotFound.Ignore();
			References<Person>(x => x.Provider).Column("PROVIDER").NotFound.Ignore();
			References<Person>(x => x.AttendingPhysician).Column("ATTENDING_PHYSICIAN").NotFound.Ignore();

			// Inverse leaves PATIENT to each admission's own Patient reference, and orphan deletes
			// remove admissions dropped from the bag.
			HasMany<PatientAdmissionEntity>(x => x.PatientAdmissions).KeyColumn("PATIENT").Inverse().Cascade.AllDeleteOrphan().LazyLoad().AsBag();
		}
    }
}
