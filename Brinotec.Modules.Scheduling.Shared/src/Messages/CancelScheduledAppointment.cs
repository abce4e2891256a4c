/*
 * Request to cancel a patient's scheduled appointment, found by clinic and appointment date and
 * time, with a cancellation reason id and remarks.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Cancelling a Scheduled Appointment")]
    public class CancelScheduledAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ClinicId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public string CancellationReasonId { get; set; }

        public string CancellationRemarks { get; set; }
    }
}
