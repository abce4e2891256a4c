/*
 * A patient command message that books a patient into a clinic at a given time. It carries the
 * appointment length, slot count, purpose of visit and other info, whether to overbook, and
 * whether to take the patient off the waiting list.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    [MessageDoc(@"For Scheduling an Appointment of a Patient in a Clinic")]
    public class ScheduleAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public string ClinicId { get; set; }

        public DateTime AppointmentDateTime { get; set; }

        public int LengthOfAppointment { get; set; }

        public string OtherInfo { get; set; }

        public string PurposeOfVisitId { get; set; }

        public int NumberOfSlots { get; set; }

        public bool Overbook { get; set; }

        public bool RemovePatientFromWaitingList { get; set; }
    }
}
