/*
 * A patient command message that checks a patient in for an appointment. It records the check-in
 * time next to the appointment's own time, plus the clinic, the provider, the stop code, the
 * purpose of visit and free-text other info.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Checking In a Patient for an Appointment")]
    public class CheckInAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string AppointmentId { get; set; }

        public string ClinicId { get; set; }

        public string PatientId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public DateTime CheckinTime { get; set; }

        public string ClinicStopCode { get; set; }

        public string OtherInfo { get; set; }

        public string ProviderId { get; set; }

        public string PurposeOfVisit { get; set; }
    }
}
