/*
 * Maps clinic availability rows to ClinicAvailabilityEntity and owns their schedule times as a
 * child collection. A generator builds the row key from the Availability date and the Clinic. IEN
 * and Availability are converted through the date custom types.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class ClinicAvailabilityEntityMap : ClassMap<ClinicAvailabilityEntity>
    {
        public ClinicAvailabilityEntityMap()
        {
            // Both parameters are property names held as strings, so a rename of Availability or
            // Clinic must be copied here.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeDateGenerator>(m => m.AddParam("dateProperty", "Availability").AddParam("keyProperty", "Clinic"));
            Map(x => x.IEN).Column("IEN").CustomType(typeof(CacheInternalDateType));
            References(x => x.Clinic).Column("HOSPITAL_LOCATION");
            Map(x => x.Availability).Column("AVAILABILITY").CustomType(typeof(CacheDateType));
            Map(x => x.NumberOfDay).Column("NUMBEROFDAY");
            Map(x => x.DayOfWeek).Column("DAY_OF_WEEK");
            // Inverse means each schedule time's own reference writes the key column. SaveUpdate
            // saves new or changed times along with their availability, and the bag loads on first
            // access.
            HasMany(x => x.ScheduleTimes).KeyColumn("AVAILABILITY_44C44_002").Inverse().Cascade.SaveUpdate().LazyLoad().AsBag();
            Table("AVAILABILITY_44C44_002");
        }
    }
}
