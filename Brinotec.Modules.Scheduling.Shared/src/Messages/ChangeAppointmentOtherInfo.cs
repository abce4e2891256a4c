/*
 * Request to replace the other info text of a patient's appointment, which it names by id and also
 * by clinic and date and time.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Changing the Other Info of an Appointment")]
    public class ChangeAppointmentOtherInfo
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string AppointmentId { get; set; }

        public string ClinicId { get; set; }

        public string PatientId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public string OtherInfo { get; set; }
    }
}
