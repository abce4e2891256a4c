/*
 * A patient command message that checks a patient out of an appointment. It identifies the
 * appointment by id, clinic and time, and carries the check-out time, the provider and free-text
 * other info.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Checking Out a Patient from an Appointment")]
    public class CheckoutAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string AppointmentId { get; set; }

        public string ClinicId { get; set; }

        public string PatientId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public DateTime CheckOutTime { get; set; }

        public string OtherInfo { get; set; }

        public string ProviderId { get; set; }
    }
}
