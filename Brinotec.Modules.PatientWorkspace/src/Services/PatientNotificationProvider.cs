/*
 * Polls the data service every 30 seconds for changes to one patient and raises PatientDataChanged
 * when a change-tracking record comes back. BeginPolling stores the patient id and the last
 * refresh time and starts a single timer that is created on first use and reused afterwards; an
 * empty id stops polling instead. Each tick stops the timer, sends the query with the id and a
 * compact timestamp, then starts it again. The subscription callback publishes the event with a
 * null sender.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientWorkspace.Services
{
    /// <summary>
    /// With the Shared creation policy the container hands every importer the same instance, so
    /// they all share one timer and one event.
    /// </summary>
    [Export(typeof(IPatientNotificationProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PatientNotificationProvider : IPatientNotificationProvider, IPartImportsSatisfiedNotification
    {
        [Import]
        public ISignalService SignalService { get; set; }

        [Import]
        public IEventAggregator EventAggregator { get; set; }

        [Import]
        public IDataQueryService DataQueryService { get; set; }

        /// <summary>
        /// Stays null until the first PollingSetup call, which is why StopPolling checks it before
        /// stopping.
        /// </summary>
        private DispatcherTimer timer;

        private DateTime lastPatientRefresh;

        private string activePatient;

        /// <summary>
        /// BeginPolling("", t) only stops the timer and leaves the stored id alone, while a
        /// non-empty id moves polling to that patient on the existing timer.
        /// </summary>
        public void BeginPolling(string patientId, DateTime lastRefreshed)
        {
            if (string.IsNullOrEmpty(patientId))
            {
                StopPolling();
                return;
            }

            PollingSetup(patientId, lastRefreshed);
        }

        public void StopPolling()
        {
            if (timer == null) return;
            timer.Stop();
        }

        void PollingSetup(string patientId, DateTime lastRefreshed)
        {
            // The Tick handler is attached only when the timer is created, so repeated
            // BeginPolling calls don't stack duplicate handlers.
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 30);
                timer.Tick += TimerTick;
            }
            timer.Start();
            // Every later tick queries with these two values until BeginPolling is called again.
            lastPatientRefresh = lastRefreshed;
            activePatient = patientId;
        }

        void TimerTick(object sender, EventArgs e)
        {
            timer.Stop();
            // The timestamp is sent as 14 digits, year down to seconds, with no separators, and a
            // null result publishes nothing.
            DataQueryService.GetDataItems<PatientChangeTracking>("PatientUpdate/CheckPatientUpdate", new[] { activePatient, lastPatientRefresh.ToString("yyyyMMddHHmmss") })
                .Subscribe(patientTracking =>
                           {
                               if (patientTracking != null)
                                   PublishRefreshEvent(patientTracking.ID, patientTracking.DateTimeOfLastUpdate);
                           });
            timer.Start();
        }

        private void PublishRefreshEvent(string patientId, DateTime dateTimeOfLastUpdate)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value.
            var handler = this.PatientDataChanged;
            if (handler == null) return;
            handler(null, new PatientDataChangedEventArgs
                             {
                                PatientId = patientId,
                                DateTimeOfLastUpdate = dateTimeOfLastUpdate
                             });
        }

        public void OnImportsSatisfied()
        { }

        public event PatientDataChangedEventHandler PatientDataChanged;
    }

    public class PatientDataChangedEventArgs : EventArgs
    {
        public string PatientId { get; set; }
        public DateTime DateTimeOfLastUpdate { get; set; }
    }
}
