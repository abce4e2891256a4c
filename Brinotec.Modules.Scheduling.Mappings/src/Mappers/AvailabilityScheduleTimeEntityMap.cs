/*
 * Maps schedule-time rows to AvailabilityScheduleTimeEntity, tying each one to a clinic
 * availability through AVAILABILITY_44C44_002. ClinicAvailabilityEntityMap uses that same column
 * as the key of its ScheduleTimes collection.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class AvailabilityScheduleTimeEntityMap : ClassMap<AvailabilityScheduleTimeEntity>
    {
        public AvailabilityScheduleTimeEntityMap()
        {

            // The generator gets the IEN column and the ClinicAvailability property by name as
            // strings, so renaming that property means changing the string too.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<Brinotec.Infrastructure.NHIbernateExtensions.CompositeIncrementGenerator>(m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "ClinicAvailability"));
            // The ScheduleTimes side is inverse, so this reference is what writes the key column.
            // Set ClinicAvailability on each time, because adding a time to the collection alone
            // leaves the column unset.
            References(x => x.ClinicAvailability).Column("AVAILABILITY_44C44_002");
            Map(x => x.NumberOfPatients).Column("NUMBER_OF_PATIENTS");
            Map(x => x.ScheduleTime).Column("SCHEDULE_TIME");
            Table("SCHEDULE_TIME_44_002c44_004");
        }
    }
}
