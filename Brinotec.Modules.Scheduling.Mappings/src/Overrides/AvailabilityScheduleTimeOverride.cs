/*
 * Points AvailabilityScheduleTime at the table SCHEDULE_TIME_44_002c44_004 and leaves every other
 * detail to automapping; ClinicAvailability loads these rows as its ScheduleTimes collection.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.Scheduling.Models;

    public class AvailabilityScheduleTimeOverride : IAutoMappingOverride<AvailabilityScheduleTime>
    {
        public void Override(AutoMapping<AvailabilityScheduleTime> mapping)
        {
            mapping.Table("SCHEDULE_TIME_44_002c44_004");
        }
    }
}
