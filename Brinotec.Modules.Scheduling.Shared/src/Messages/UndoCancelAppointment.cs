/*
 * A patient command message that restores a cancelled appointment. It identifies the appointment
 * by clinic and time and carries the cancellation type, length, other info and purpose of visit.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Undoing the Cancellation of an Appointment")]
    public class UndoCancelAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ClinicId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public string CancellationType { get; set; }

        public int LengthOfAppointment { get; set; }

        public string OtherInfo { get; set; }

        public string PurposeOfVisitId { get; set; }
    }
}
