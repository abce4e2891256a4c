/*
 * Message for moving a patient's appointment from its old clinic (ClinicId) to NewClinicId. It
 * carries the appointment's date, length, slot count, visit purpose and notes, along with a
 * cancellation reason and flags for overbooking and the waiting list.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    public class MigratePatientAppointment
        : IMessage ,
        IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }
        // Old Clinic Id.  
    	public string ClinicId { get; set; }
        // New Clinic Id. 
        public string NewClinicId { get; set; }
        public int LengthOfAppointment { get; set; }
        public string OtherInfo { get; set; }
        public string PurposeOfVisitId { get; set; }
        public bool Overbook { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public string CancellationReasonId { get; set; }
        public bool RemovePatientFromWaitingList { get; set; }
        public int NumberOfSlots { get; set; }
    }
}
