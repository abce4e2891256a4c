/*
 * A patient command message that reverses a no-show, identifying the appointment by patient,
 * clinic and appointment time.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Undoing a No-Show of an Appointment")]
    public class UndoNoShowAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ClinicId { get; set; }

        public DateTime AppointmentDateTime { get; set; }
    }
}
