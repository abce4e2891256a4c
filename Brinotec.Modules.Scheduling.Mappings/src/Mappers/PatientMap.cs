/*
 * Maps VA_PATIENT rows to PatientEntity, with a read-only date of death and the patient's
 * appointments as an owned collection.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class PatientMap : ClassMap<PatientEntity>
    {
        public PatientMap()
        {
            Table("VA_PATIENT");
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            // ReadOnly keeps DATE_OF_DEATH out of both inserts and updates.
            Map(x => x.DateOfDeath).Column("DATE_OF_DEATH").CustomType(typeof (CacheDateType)).ReadOnly();
            // Saves and deletes cascade to the appointments, and an appointment removed from the
            // collection is deleted. Each appointment's Patient reference writes the key.
            HasMany(x => x.Appointments).KeyColumn("VA_PATIENT").Inverse().Cascade.AllDeleteOrphan().LazyLoad().AsBag();
        }
    }
}
