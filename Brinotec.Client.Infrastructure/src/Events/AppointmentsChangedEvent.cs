/*
 * Carries a batch of changed appointments, each pairing an appointment id with a patient id. One
 * Status and one Action apply to the whole batch.
 */
using System.Collections.Generic;

namespace Brinotec.Client.Infrastructure.Events
{
    public class AppointmentChangeItem
    {
        /// <summary>
        /// Arguments come appointment first and patient second, the reverse of the property order
        /// below.
        /// </summary>
        public AppointmentChangeItem(string appointment, string patient)
        {
            this.PatientId = patient;
            this.AppointmentId = appointment;
        }
        
        public string PatientId { get; set; }
        public string AppointmentId { get; set; }
    }

    public class AppointmentsChangedEvent : ICompositeEvent
    {
        public AppointmentsChangedEvent()
        {
            // Starting with an empty list lets publishers add items straight away without creating
            // one.
            Appointments = new List<AppointmentChangeItem>();
        }

        public List<AppointmentChangeItem> Appointments { get; set; }

        public AppointmentChangeStatus Status { get; set; }

        public AppointmentChangeAction Action { get; set; }
    }
}
