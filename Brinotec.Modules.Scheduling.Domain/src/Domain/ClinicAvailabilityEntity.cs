/*
 * Persistent clinic availability record: a clinic, an availability date-time, day-of-week text and
 * number, and its list of per-time schedule entries.
 */
using System;
using System.Collections.Generic;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ClinicAvailabilityEntity : AggregateRoot<string>
    {
        /// <summary>
        /// Starts ScheduleTimes empty so entries can be added without a null check.
        /// </summary>
        public ClinicAvailabilityEntity()
        {
            ScheduleTimes = new List<AvailabilityScheduleTimeEntity>();
        }

        public virtual DateTime IEN { get; set; }
        public virtual Clinic Clinic { get; set; }
        public virtual DateTime Availability { get; set; }
        public virtual string DayOfWeek { get; set; }
        public virtual int NumberOfDay { get; set; }
        public virtual IList<AvailabilityScheduleTimeEntity> ScheduleTimes { get; set; }
    }
}
