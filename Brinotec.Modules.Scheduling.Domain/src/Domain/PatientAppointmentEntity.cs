/*
 * Persistent patient appointment: its date-time (also stored as IEN), clinic, status, purpose and
 * booking data, plus no-show or cancellation details that PatientEntity fills and clears. Those
 * PatientEntity methods keep RealAppointment at 1 for an active booking and 0 after a no-show or
 * cancellation.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class PatientAppointmentEntity : Entity<string>
    {
        public virtual DateTime IEN { get; set; } //Appointment Date/Time 
        public virtual PatientEntity Patient { get; set; }
        public virtual DateTime AppointmentDateTime { get; set; }
        public virtual Clinic Clinic { get; set; }
        public virtual PatientAppointmentStatus Status { get; set; }
        public virtual int RealAppointment { get; set; }
        public virtual PurposeOfVisit PurposeOfVisit { get; set; }
        public virtual Person NoShowCancelledBy { get; set; } //User who cancelled the appointment
        public virtual DateTime? NoShowCancelDateTime { get; set; } //Appointment Cancelled Date/Time
        public virtual CancellationReasons CancellationReason { get; set; } //Appointment Cancelled Reason
        public virtual string CancellationRemarks { get; set; }  //Cancellation reasons remarks
        public virtual Clinic AppointmentCancelled { get; set; }
        public virtual Person DataEntryClerk { get; set; }
        public virtual DateTime DateAppointmentMade { get; set; }
        public virtual OutpatientEncounterEntity OutpatientEncounter { get; set; }
        public virtual NextAvaApptIndicator NextAvailableAppointmentIndicator { get; set; }
        public virtual DateTime? DesiredDateOfAppointment { get; set; }
        public virtual bool FollowupVisit { get; set; }

        /// <summary>
        /// A null Status counts as not cancelled. Otherwise only the status ids C, CA, PC and PCA
        /// return true, and any other id returns false.
        /// </summary>
        public virtual bool IsAppointmentCancelled()
        {
            if (Status == null)
            {
                return false;
            }
            switch (Status.Id)
            {
                case "C":
                case "CA":
                case "PC":
                case "PCA":
                    return true;
            }
            return false;
        }

       
    }
}
