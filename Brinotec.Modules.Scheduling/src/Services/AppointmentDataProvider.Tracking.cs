/*
 * Keeps an observer fed with the appointments of one clinic and time range. Each TrackAppointments
 * call records the range as the clinic's active subscription and answers from the in-memory cache
 * when an earlier fetch covered it. Otherwise it queries the data service, caches the result and
 * passes it on. Pushed appointment signals go through Reload, which fetches again only when the
 * changed appointment falls inside a clinic's active range. The dictionaries activeSubscriptions,
 * cachedSubscriptions and cache are shared, so every read and write of them happens under lock
 * (this).
 */
namespace Brinotec.Modules.Scheduling.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Signals;

    public partial class AppointmentDataProvider
    {
        /// <summary>
        /// Sends the clinic's appointments between start and end to the observer: from the cache
        /// when that range is already held, else from GET Appointment ($filter on clinic and
        /// time). With lastRefreshed only those changed since then are asked for
        /// (Appointment/CheckForUpdatedAppointments).
        /// </summary>
        public void TrackAppointments(string clinic, DateTime start, DateTime end, bool refresh = false, DateTime? lastRefreshed = null)
        {
            lock (this)
            {
                // Only the latest range per clinic is kept as active; a second call for the same
                // clinic replaces the first, and Reload then only reacts to changes inside the
                // newer range.
                var subscription = new AppointmentData { Clinic = clinic, Start = start, End = end };
                this.activeSubscriptions[clinic] = subscription;

                if (!this.cachedSubscriptions.ContainsKey(clinic))
                {
                    this.cachedSubscriptions[clinic] = new List<AppointmentData>();
                }

                // Cache is used only on a plain request: refresh (set by Reload) or a
                // lastRefreshed time forces a fetch even when the range was fetched before.
                if (!refresh && lastRefreshed == null && this.SubscriptionsCached(clinic, start, end) && this.cache.ContainsKey(clinic))
                {
                    // Both ends are inclusive: with a range of 08:00 to 17:00, appointments at
                    // exactly 08:00 and 17:00 are sent.
                    var cached = this.cache[clinic].Values.Where(x => x.AppointmentDateTime >= start && x.AppointmentDateTime <= end).ToList();
                    if (this.observer != null)
                    {
                        this.observer.OnNext(cached);
                    }

                    // The timer starts on both the cached and the fetched path.
                    this.StartTimer();
                    return;
                }

                // The range is recorded as fetched before the fetch has returned; a later
                // identical request can then be answered from whatever the cache already holds for
                // the clinic.
                this.cachedSubscriptions[clinic].Add(subscription);
            }

            // Built outside the lock, so the data service call and its callback never run while
            // the provider's dictionaries are locked. The update query sends start, end and
            // lastRefreshed as tick counts; the plain query filters on the clinic and the
            // inclusive time range.
            var query = lastRefreshed.HasValue
                            ? this.DataQueryService.GetDataItems<Appointment>(
                                "Appointment",
                                new[] { "CheckForUpdatedAppointments", start.Ticks.ToString(), end.Ticks.ToString(), clinic, lastRefreshed.Value.Ticks.ToString() })
                            : this.DataQueryService.GetDataItems<Appointment>("Appointment")
                                  .Where(x => x.ClinicId == clinic && x.AppointmentDateTime >= start && x.AppointmentDateTime <= end);

            // ToList gathers the whole result into one list, so the cache and the observer each
            // get a single batch per fetch; failures go to OnLoadError and the list is then not
            // cached.
            query.ToList().Subscribe(
                list =>
                {
                    this.CacheAppointments(list, clinic);
                    if (this.observer != null)
                    {
                        this.observer.OnNext(list);
                    }
                },
                this.OnLoadError);

            this.StartTimer();
        }

        /// <summary>
        /// A pushed appointment change reloads the tracked range of its clinic, and of the clinic
        /// it was moved from.
        /// </summary>
        private void OnAppointmentSignal(AppointmentSignal signal)
        {
            // The changed appointment's new clinic is checked first; a migrated appointment also
            // refreshes the clinic it left, looked up with the same appointment time.
            this.Reload(signal.ClinicId, signal.AppointmentDateTime);

            if (signal.WasAppointmentMigrated && !string.IsNullOrEmpty(signal.OldClinicId))
            {
                this.Reload(signal.OldClinicId, signal.AppointmentDateTime);
            }
        }

        private void Reload(string clinic, DateTime appointmentDateTime)
        {
            AppointmentData active;
            lock (this)
            {
                // A null clinic, or one nobody is tracking, is ignored. The active range is copied
                // out under the lock, so the range check and the refetch run without holding it.
                if (clinic == null || !this.activeSubscriptions.TryGetValue(clinic, out active))
                {
                    return;
                }
            }

            // Inclusive check: with an active range of 08:00 to 17:00, a change at 17:00 reloads
            // it and one at 17:01 does not. The reload passes refresh as true, so it skips the
            // cache and refetches the whole range.
            if (appointmentDateTime >= active.Start && appointmentDateTime <= active.End)
            {
                this.TrackAppointments(clinic, active.Start, active.End, true);
            }
        }
    }
}
