namespace Brinotec.Modules.Adt.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;

    using Microsoft.AspNet.SignalR.Client;

    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Modules.Adt.Shared.Models;
    using Brinotec.Modules.Adt.Shared.Signals;

    /// <summary>
    /// The division's current inpatient admissions (GET CurrentInpatientAdmission), shared by the
    /// ADT screens: every subscriber gets the whole list each time it is loaded, and again whenever
    /// the InpatientAdmissionsHub announces a change.
    /// </summary>
    [Export(typeof(IInpatientAdmissionDataProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class InpatientAdmissionDataProvider : IInpatientAdmissionDataProvider
    {
        private readonly List<IObserver<IList<CurrentInpatientAdmission>>> observers = new List<IObserver<IList<CurrentInpatientAdmission>>>();

        /// <summary>
        /// What is tracked, by the name the caller gave (the ward, or "all"); an entry older than its
        /// SubscriptionSpan is loaded again.
        /// </summary>
        private readonly Dictionary<string, AdmissionData> tracked = new Dictionary<string, AdmissionData>();

        private IList<CurrentInpatientAdmission> admissions;
        private bool listening;

        [Import]
        public IDataQueryService DataQueryService { get; set; }

        [Import]
        public ISignalService SignalService { get; set; }

        public IDisposable Subscribe(IObserver<IList<CurrentInpatientAdmission>> observer)
        {
            lock (observers)
            {
                observers.Add(observer);
            }

            Listen();
            return new Unsubscriber(() =>
            {
                lock (observers)
                {
                    observers.Remove(observer);
                }
            });
        }

        /// <summary>
        /// Sends the admissions to the subscribers: the list already held while the tracking is
        /// fresh, else (or with refresh) the list loaded again from the server.
        /// </summary>
        public void TrackAdmissions(bool refresh = false)
        {
            Listen();
            AdmissionData data;
            lock (tracked)
            {
                if (!refresh && admissions != null && tracked.TryGetValue("all", out data) && data.IsValid())
                {
                    Publish(admissions);
                    return;
                }

                tracked["all"] = new AdmissionData { Ward = "all", AdmissionDateTime = DateTime.Now };
            }

            Load();
        }

        public void StopTracking(string service)
        {
            lock (tracked)
            {
                tracked.Remove(service);
            }
        }

        private void Load()
        {
            DataQueryService.GetDataItems<CurrentInpatientAdmission>("CurrentInpatientAdmission")
                .ToList()
                .Subscribe(list =>
                {
                    admissions = list;
                    Publish(list);
                }, e => { });
        }

        /// <summary>
        /// Hooks the hub once: any admission, transfer or discharge anywhere reloads the list.
        /// </summary>
        private void Listen()
        {
            lock (observers)
            {
                if (listening || SignalService == null)
                {
                    return;
                }

                listening = true;
            }

            SignalService.GetProxy("InpatientAdmissionsHub").On<InpatientAdmissionSignal>("say", signal => Load());
        }

        private void Publish(IList<CurrentInpatientAdmission> list)
        {
            List<IObserver<IList<CurrentInpatientAdmission>>> current;
            lock (observers)
            {
                current = observers.ToList();
            }

            foreach (var observer in current)
            {
                observer.OnNext(list);
            }
        }

        private sealed class Unsubscriber : IDisposable
        {
            private readonly Action dispose;

            public Unsubscriber(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                dispose();
            }
        }
    }
}
