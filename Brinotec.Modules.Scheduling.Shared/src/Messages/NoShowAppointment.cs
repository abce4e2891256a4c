/*
 * A patient command message that marks a patient's appointment, found by clinic and appointment
 * time, as a no-show with free-text remarks.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Marking an Appointment as No-Show")]
    public class NoShowAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ClinicId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public string NoShowRemarks { get; set; }
    }
}
