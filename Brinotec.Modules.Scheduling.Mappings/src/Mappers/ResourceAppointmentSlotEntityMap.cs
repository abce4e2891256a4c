/*
 * Maps a clinic's appointment slot, whose Appointments collection holds the per-patient rows
 * mapped by ResourceAppointmentEntityMap. The id comes from CompositeDateTimeGenerator, given the
 * IEN date-time property and the Clinic reference.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class ResourceAppointmentSlotEntityMap : ClassMap<ResourceAppointmentSlotEntity>
    {
        public ResourceAppointmentSlotEntityMap()
        {
            Table("Appointment_44c44_001");
            DynamicUpdate();

            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof (CompositeDateTimeGenerator),
                                                             y =>
                                                                 {
                                                                     y.AddParam("dateProperty", "IEN");
                                                                     y.AddParam("keyProperty", "Clinic");
                                                                 });

            References(x => x.Clinic).Column("HOSPITAL_LOCATION");
            Map(x => x.IEN).Column("IEN").CustomType(typeof (CacheInternalDateTimeType));
            Map(x => x.AppointmentDateTime).Column("APPOINTMENT_DATETIME").CustomType(typeof (CacheDateTimeType));

            // Inverse leaves the foreign key to each child's Parent reference. AllDeleteOrphan
            // cascades saves and deletes and removes children taken out of the bag. The collection
            // loads only when first accessed.
            HasMany(x => x.Appointments).KeyColumn("APPOINTMENT_44C44_001").Inverse().Cascade.AllDeleteOrphan().
                LazyLoad().AsBag();
        }
    }
}
