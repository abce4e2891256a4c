/*
 * Persistent record linking a clinic availability to one schedule time string and the number of
 * patients for that time.
 */
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class AvailabilityScheduleTimeEntity : AggregateRoot<string>
    {
        public virtual ClinicAvailabilityEntity ClinicAvailability { get; set; }
        public virtual string ScheduleTime { get; set; }
        public virtual int NumberOfPatients { get; set; }
    }
}
