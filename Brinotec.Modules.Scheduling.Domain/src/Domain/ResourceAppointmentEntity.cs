/*
 * Records one patient appointment inside the ResourceAppointmentSlotEntity given by Parent, with
 * its length, who entered it and when, and the check-in and check-out times and users.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ResourceAppointmentEntity : Entity<string>
    {
        public virtual ResourceAppointmentSlotEntity Parent { get; set; }
        public virtual PatientEntity Patient { get; set; }
        public virtual int LengthOfAppointment { get; set; }
        public virtual string Other { get; set; }
        public virtual Person DataEntryClerk { get; set; }
        public virtual DateTime DateAppointmentMade { get; set; }
        /// <summary>
        /// These nullable dates and flags start as null, so null means no value has been stored
        /// yet.
        /// </summary>
        public virtual DateTime? CheckedIn { get; set; }
        public virtual DateTime? CheckedOut { get; set; }
        public virtual Person CheckInUser { get; set; }
        public virtual Person CheckOutUser { get; set; }
        public virtual DateTime? CheckInEntered { get; set; }
        public virtual DateTime? CheckOutEntered { get; set; }
        public virtual bool? AppointmentCancelled { get; set; }
        public virtual bool? Overbook { get; set; }
    }
}
