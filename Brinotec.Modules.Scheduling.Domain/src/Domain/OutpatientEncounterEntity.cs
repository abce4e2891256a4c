/*
 * Outpatient encounter for one patient, holding its status plus checkout-completion and last-edit
 * audit data.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class OutpatientEncounterEntity : Entity<long>
    {
        public virtual PatientEntity Patient { get; set; }
        public virtual AppointmentStatus Status { get; set; }
        public virtual DateTime? CheckOutProcessCompletion { get; set; }
        public virtual Person EditedLastBy { get; set; } // last user to edit the appointment
        public virtual DateTime? DatetimeLastEdited { get; set; } // date/time of the last edit


        /// <summary>
        /// Reads DateTime.Now separately for the completion and last-edit stamps, so the two local
        /// times can differ slightly.
        /// </summary>
        public virtual void CompleteCheckOut(AppointmentStatus status, Person user)
        {
            this.Status = status;
            this.CheckOutProcessCompletion = DateTime.Now;
            this.EditedLastBy = user;
            this.DatetimeLastEdited = DateTime.Now;
        }
    }
}
