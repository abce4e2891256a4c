/*
 * Keeps an in-memory, per-clinic cache of appointments, together with the time ranges loaded for
 * each clinic, and prunes it on a timer. CacheAppointments fills the cache while holding a lock on
 * the instance. The timer callback takes the same lock, drops expired ranges that the clinic's
 * active range does not cover, and removes appointments that no remaining range covers.
 * StopTracking discards all state for a clinic and halts the timer once no clinic has cached
 * ranges left. One observer at a time can subscribe, and a hub message handler is attached once
 * MEF has set the imports.
 */
namespace Brinotec.Modules.Scheduling.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.ComponentModel.Composition;

    using FluentDateTime;

    using Microsoft.AspNet.SignalR.Client;

    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Signals;

    using NLog;

    [Export(typeof(IAppointmentDataProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class AppointmentDataProvider : IAppointmentDataProvider, IObservable<IList<Appointment>>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// How often the cleanup callback runs while the timer is started.
        /// </summary>
        private readonly TimeSpan period = 10.Minutes();
        private readonly TimeSpan startTimeSpan = TimeSpan.Zero;
        /// <summary>
        /// Minus one millisecond equals Timeout.Infinite, so passing it as the due time to
        /// Timer.Change disables the timer without disposing it.
        /// </summary>
        private readonly TimeSpan stopTimeSpan = TimeSpan.FromMilliseconds(-1);

        /// <summary>
        /// Per clinic, every loaded time range; a clinic can hold several ranges, including
        /// overlapping ones.
        /// </summary>
        private readonly Dictionary<string, IList<AppointmentData>> cachedSubscriptions;
        /// <summary>
        /// At most one range per clinic; cleanup never drops an expired cached range that lies
        /// inside it.
        /// </summary>
        private readonly Dictionary<string, AppointmentData> activeSubscriptions;
        private readonly Timer timer;
        private TimerState state;
        private readonly Logger logger;
        /// <summary>
        /// Clinic key, then appointment ID, then appointment; keying by ID makes reloading the same
        /// appointment overwrite it rather than duplicate it.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Appointment>> cache;
        private IObserver<IList<Appointment>> observer;

        public AppointmentDataProvider()
        {
            this.cache = new Dictionary<string, Dictionary<string, Appointment>>();
            this.cachedSubscriptions = new Dictionary<string, IList<AppointmentData>>();
            this.activeSubscriptions = new Dictionary<string, AppointmentData>();
            // The provider passes itself as the callback state, because CleanUpItems is static,
            // and starts the timer disabled.
            this.timer = new Timer(CleanUpItems, this, this.stopTimeSpan, this.period);
            this.logger = LogManager.GetLogger("AppointmentDataProvider");
        }

        [Import]
        public ISignalService SignalService { get; set; }

        [Import]
        public IDataQueryService DataQueryService { get; set; }

        private bool SubscriptionsCached(string clinic, DateTime start, DateTime end)
        {
            if (!this.cachedSubscriptions.ContainsKey(clinic))
            {
                return false;
            }
            // Containment, not overlap: with a cached range of 09:00–17:00, a query for
            // 10:00–12:00 is true, but one for 08:00–10:00 is false.
            return this.cachedSubscriptions[clinic].Any(subscription => start >= subscription.Start && end <= subscription.End);
        }

        private bool SubscriptionActive(string clinic, DateTime start, DateTime end)
        {
            if (!this.activeSubscriptions.ContainsKey(clinic))
            {
                return false;
            }
            var item = this.activeSubscriptions[clinic];
            if (start >= item.Start && end <= item.End) return true;
            return false;
        }

        public void StopTracking(string clinic)
        {
            lock (this)
            {
                this.activeSubscriptions.Remove(clinic);
                this.cachedSubscriptions.Remove(clinic);
                this.cache.Remove(clinic);
            }
            // The count is read after the lock is released, and the timer stops only when no
            // clinic has cached ranges.
            if (this.cachedSubscriptions.Count == 0)
            {
                this.StopTimer();
            }
        }

        private void CacheAppointments(ICollection<Appointment> list, string clinic)
        {
            lock (this)
            {
                if (!this.cache.ContainsKey(clinic))
                {
                    this.cache[clinic] = new Dictionary<string, Appointment>();
                }

                var appointmentCache = this.cache[clinic];

                foreach (var appointment in list)
                {
                    // Assigning by ID overwrites, so a later copy of the same appointment replaces
                    // the earlier one.
                    appointmentCache[appointment.ID] = appointment;
                }
            }
        }

        private void ClearSubscription(AppointmentData sub)
        {
            // The range leaves the list before its appointments are checked, so it can't keep its
            // own appointments alive.
            if (this.cache.ContainsKey(sub.Clinic))
                this.cachedSubscriptions[sub.Clinic].Remove(sub);

            this.ClearCachedAppointments(sub);
        }

        private void ClearCachedAppointments(AppointmentData sub)
        {
            if (this.cache.ContainsKey(sub.Clinic))
            {
                var dictionary = this.cache[sub.Clinic];
                var removeList =
                    dictionary.Values.Where(
                        x => x.AppointmentDateTime >= sub.Start && x.AppointmentDateTime <= sub.End && x.ClinicId == sub.Clinic)
                          .ToList();

                // Other cached ranges for the clinic; any of them that covers an appointment's
                // time keeps that appointment.
                var subscriptionList =
                    this.cachedSubscriptions[sub.Clinic].Where(
                        x => x.End >= sub.Start || x.Start <= sub.End || (x.Start >= sub.Start && x.End <= sub.End)).ToList();

                foreach (var app in removeList)
                {
                    // Example: with 09:00–12:00 cleared and 11:00–14:00 still cached, an
                    // appointment at 11:30 stays and one at 10:00 is removed.
                    if (!subscriptionList.Any(x => x.Start <= app.AppointmentDateTime && x.End >= app.AppointmentDateTime))
                        dictionary.Remove(app.ID);
                        
                }
            }
        }

        public IDisposable Subscribe(IObserver<IList<Appointment>> obs)
        {
            // A single observer is kept, so a new subscriber replaces the previous one.
            this.observer = obs;
            return new Unsubscriber(this);
                       
        }

        public void OnImportsSatisfied()
        {
                // SignalService is null until MEF sets the imports, so the handler is registered
                // here rather than in the constructor.
                this.SignalService.GetProxy("AppointmentsHub").On<AppointmentSignal>("say", OnAppointmentSignal); 
        }

        private class Unsubscriber : IDisposable
        {
            private readonly AppointmentDataProvider provider;

            public Unsubscriber(AppointmentDataProvider sv)
            {
                this.provider = sv;
            }
            public void Dispose()
            {
                // Clears whichever observer is current, even if a later Subscribe call set it.
                this.provider.observer = null;
            }
        }

        private void StartTimer()
        {
            if (this.state == TimerState.Stopped)
            {
                // A due time of zero runs the first cleanup at once, then repeats every period.
                this.timer.Change(this.startTimeSpan, this.period);
                this.state = TimerState.Started;
            }
        }

        private void StopTimer()
        {
            if (this.state == TimerState.Started)
            {
                this.timer.Change(this.stopTimeSpan, this.period);
                this.state = TimerState.Stopped;
            }
        }

        private static void CleanUpItems(object context)
        {
            if (context != null)
            {
                var provider = context as AppointmentDataProvider;
                if (provider == null)
                    throw new ArgumentNullException("provider");

                // This is the same lock as in StopTracking and CacheAppointments, so a cleanup
                // pass never interleaves with those changes.
                lock (provider)
                {
                    foreach (var pair in provider.cachedSubscriptions)
                    {
                        // find all inactive subscriptions
                        foreach (var expired in pair.Value.Where(x => !x.IsValid()).Where(exp => !provider.SubscriptionActive(exp.Clinic, exp.Start, exp.End)).ToList())
                        {
                            // remove all of the appointments that should be cleaned up
                            provider.ClearSubscription(expired);
                        }
                    }
                }
            }
        }

        private void OnLoadError(Exception e)
        {
            this.logger.Error(e);
        }



        void OnError(Exception e)
        {
            this.logger.Error(e);
        }
    }
}
