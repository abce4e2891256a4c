using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// Unlike EditAppointment, no AppointmentId is carried. The appointment is given only by
    /// ClinicId, PatientId and AppointmentDateTime. An unset date-time and length arrive as
    /// DateTime.MinValue and zero.
    /// </summary>
    public class FixAppointment
        : IMessage
    {
        public string MessageId { get; set; }

        //
        // ClinicId of Appointment. 
        //
        public string ClinicId { get; set; }

        //
        // Patient Id on the Appointment. 
        //
        public string PatientId { get; set; }
        
        //
        // Appointment Date and time. 
        //
        public DateTime AppointmentDateTime { get; set; }
        
        //
        // Length of Appointment. 
        //
        public int LengthOfAppointment { get; set; }
        
        //
        // Other Info on the Appointment. 
        //
        public string OtherInfo { get; set; }
        
        //
        // Purpose of Appointment on the Appointment. 
        //
        public string PurposeOfVisitId { get; set; }

        //
        // Cancallation Reason of Appointment. 
        //
        public string CancellationType { get; set; }

       //
        // Schedule By on the Appointment. 
        //
        public string ScheduledBy { get; set; }
    }
}
