using System;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A patient appointment in a clinic as the appointment view shows it. BrinotecStatus is
    /// worked out from Status and the check-in and check-out times. Two with the same id are the
    /// same appointment (a refresh brings new instances of the ones the client holds).
    /// </summary>
    public class Appointment : Model<string>
    {
        private Person patientEntryClerk;

        private Person appEntryClerk;

        public DateTime AppointmentDateTime { get; set; }

        public DateTime? CheckedIn { get; set; }

        public DateTime? CheckedOut { get; set; }

        public DateTime? CheckInEntered { get; set; }

        public DateTime? CheckOutEntered { get; set; }

        public DateTime? NoShowCancelDateTime { get; set; }

        public DateTime? ScheduledOn { get; set; }

        public bool? OverBook { get; set; }

        public string PatientId { get; set; }

        public string ClinicId { get; set; }

        public HospitalLocation Clinic { get; set; }

        public PatientBanner Patient { get; set; }

        /// <summary>
        /// The user who made the appointment, else the clerk who entered the patient.
        /// </summary>
        public Person ScheduledBy
        {
            get { return appEntryClerk ?? patientEntryClerk; }
            set { appEntryClerk = value; }
        }

        public Person CheckInUser { get; set; }

        public PatientAppointmentStatus Status { get; set; }

        public int LengthOfAppt { get; set; }

        public PurposeOfVisit PurposeOfVisit { get; set; }

        public string Other { get; set; }

        public CancellationReasons CancellationReason { get; set; }

        public BrinotecStatus BrinotecStatus
        {
            get
            {
                if (Status == null)
                {
                    return CheckedOut.HasValue ? BrinotecStatus.CheckedOut
                        : CheckedIn.HasValue ? BrinotecStatus.CheckedIn
                        : BrinotecStatus.Scheduled;
                }

                switch (Status.Id)
                {
                    case "N":
                    case "NA":
                        return BrinotecStatus.NoShow;
                    case "PC":
                    case "PCA":
                        return BrinotecStatus.CancelledByPatient;
                    default:
                        return BrinotecStatus.CancelledByClinic;
                }
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as Appointment;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID == null ? 0 : ID.GetHashCode();
        }
    }
}
