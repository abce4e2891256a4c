using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// CheckInDateTime is the only nullable date here, so it may be null. AppointmentDateTime
    /// always carries a value, which is DateTime.MinValue if unset.
    /// </summary>
    [MessageDoc("For Undoing a Check-In Action on Appointment")]
    public class UndoCheckInAppointment
        : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        
        //
        // Appointment Id of the Appointment on which Undo CheckIn action need to perform. 
        // 
        public string AppointmentId { get; set; }

        //
        // This is for Patient Id. 
        //
        public string PatientId { get; set; }

        //
        // ClinicId on the Appointment on which Undo CheckIn action need to perform.
        // 
        public string ClinicId { get; set; }

        //
        // Appointment Time on which you want Undo Check-In Action. 
        // 
        public DateTime AppointmentDateTime { get; set; }

        //
        // If Patient is Checked-In further to reset start time and status on the Appointment. 
        // 
        public DateTime? CheckInDateTime { get; set; }
    }
}
