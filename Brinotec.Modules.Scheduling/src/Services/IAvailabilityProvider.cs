/*
 * Observable source of slot lists, started per resource id and date range with a Telerik resource
 * and an optional refresh flag.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.Services
{
    public interface IAvailabilityProvider : IObservable<IList<Slot>>
    {
	    void TrackAvailability(string resourceId, DateTime start, DateTime end, IResource resource, bool refresh = false);
    }
}
