/*
 * Observable source of appointment lists that callers start per clinic and date range, optionally
 * forcing a refresh, and stop per clinic.
 */
using System;
using System.Collections.Generic;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Services
{
    public interface IAppointmentDataProvider : IObservable<IList<Appointment>>
    {
        void TrackAppointments(string clinic, DateTime start, DateTime end, bool refresh = false, DateTime? lastRefreshed = null);
        void StopTracking(string clinic);
    }
}
