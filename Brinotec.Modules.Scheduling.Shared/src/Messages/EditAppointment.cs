using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// AppointmentDateTime and LengthOfAppointment are value types, so an edit cannot leave them
    /// out. Unset, they arrive as DateTime.MinValue and zero.
    /// </summary>
    [MessageDoc(@"For Modifying an existing Appointment")]
    public class EditAppointment
        : IMessage
    {
        public string MessageId { get; set; }

        //
        // Appointment Id is primary key to edit the Appointment. 
        //
        public string AppointmentId { get; set; }

        //
        // Clinic Id of Appointment. Edit to this Id is supposed to do Clinic change of an Appointment Slot. 
        //
        public string ClinicId { get; set; }
        
        //
        // Patient Id on the Appointment. Edit to this Id is not allowed. 
        //
        public string PatientId { get; set; }
        
        //
        // Appointment Date Time is to help edit Date Time of Appointment. 
        //
        public DateTime AppointmentDateTime { get; set; }

        //
        // Appointment length is to help edit appointment length of Appointment. 
        //
        public int LengthOfAppointment { get; set; }
    }
}
