/*
 * Signals that access blocks for a resource changed within the week bounded by the start and end
 * times.
 */
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.Events
{
    public class SignalAccessBlockChanged : IDomainEvent
    {  
        public string ResourceId { get; set; }
        public DateTime WeekStartDateTime { get; set; }
        public DateTime WeekEndDateTime { get; set; }
    }
}
