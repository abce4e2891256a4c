using System;

namespace Brinotec.Modules.PatientWorkspace.Services
{
    /// <summary>
    /// Patient-change polling: start with a patient id and last refresh time, stop explicitly, and
    /// listen on PatientDataChanged for updates.
    /// </summary>
    public interface IPatientNotificationProvider
    {
        /// <summary>
        /// Tells the service to start checking to see if the patient's data has been updated.
        /// </summary>
        /// <param name="patientId">The patient id.</param>
        /// <param name="lastRefreshed">The last refreshed.</param>
        void BeginPolling(string patientId, DateTime lastRefreshed);

        /// <summary>
        /// Stops polling for patient updates.
        /// </summary>
        void StopPolling();

        /// <summary>
        /// Occurs when [patient data changed].
        /// </summary>
        event PatientDataChangedEventHandler PatientDataChanged;
    }

    /// <summary>
    /// Handler signature for PatientDataChanged; the event args carry the change details.
    /// </summary>
    public delegate void PatientDataChangedEventHandler(object sender, PatientDataChangedEventArgs e);
}
