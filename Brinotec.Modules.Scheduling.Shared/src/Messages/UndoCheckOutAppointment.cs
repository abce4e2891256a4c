/*
 * A patient command message that reverses a check-out, identifying the appointment by id as well
 * as by clinic and time.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Undoing a Check-Out Action on Appointment")]
    public class UndoCheckOutAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string AppointmentId { get; set; }

        public string PatientId { get; set; }

        public string ClinicId { get; set; }

        public DateTime AppointmentDateTime { get; set; }
    }
}
