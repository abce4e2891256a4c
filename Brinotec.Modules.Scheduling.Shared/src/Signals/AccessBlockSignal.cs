using System;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Signals
{
    /// <summary>
    /// Pushed on the AccessBlockHub when the access blocks of a resource change in a week.
    /// </summary>
    public class AccessBlockSignal : Signal
    {
        public string ResourceId { get; set; }

        public DateTime WeekStartDateTime { get; set; }

        public DateTime WeekEndDateTime { get; set; }
    }
}
