/*
 * Current inpatient admission keyed by a long ID, with its current ward, bed, specialty and
 * attending physician plus admission and audit details. The bed getter hides a stored bed that
 * does not belong to the current ward. Equality first checks runtime type and ID. Depending on the
 * discharge movement and the beds, it then compares ward, specialty, physician and bed, each by
 * its own ID. Hashing uses only ID and runtime type.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using System;
    using System.Linq;
    using Brinotec.Common;
    using Brinotec.Common.Models;

    public class CurrentInpatientAdmission : Model<long>
    {
        #region Properties

        /// <summary>
        /// Raw bed exactly as assigned; reads go through CurrentRoomBed, which may hide it.
        /// </summary>
        private RoomBed currentRoomBed;

        public virtual long AdmissionCheckInMovement { get; set; }
        public virtual Person CurrentAttendingPhysician { get; set; }
        public virtual FacilityTreatingSpecialty CurrentFacilityTreatingSpecialty { get; set; }
        public virtual Ward CurrentWardLocation { get; set; }

        public virtual RoomBed CurrentRoomBed
        {
            get
            {
                if (this.currentRoomBed == null) return null;

                // Returns the bed only when its Wards collection contains CurrentWardLocation,
                // using that collection's equality. A bed whose wards do not include the current
                // ward reads as null. Equals uses this getter, so a hidden bed counts as no bed.
                var hasRoomNode = this.currentRoomBed.Wards.Contains(this.CurrentWardLocation);
                return (hasRoomNode ? this.currentRoomBed : null);
            }
            set { this.currentRoomBed = value; }
        }

        public virtual Person AttendingPhysicianOnAdmission { get; set; }
        public virtual Person AdmittingProviderOnAdmission { get; set; }
        public virtual string ReferringProvider { get; set; }
        public virtual string Diagnosis { get; set; }
        public virtual DateTime AdmissionDateTime { get; set; }
        public virtual PatientBanner Patient { get; set; }
        public virtual FacilityMovementType TypeOfMovement { get; set; }
        public virtual Person EnteredBy { get; set; }
        public virtual Person LastEditedBy { get; set; }
        public virtual AdmissionSource AdmissionSource { get; set; }
        public virtual bool? ScheduledAdmission { get; set; }
        public virtual PatientMovementAdmissionType AdmissionType { get; set; }
        public virtual string ShortDiagnosis { get; set; }
        public virtual DateTime? EnteredOn { get; set; }
        public virtual DateTime? LastEditedOn { get; set; }
        public virtual long? DischargeCheckOutMovement { get; set; }
        public virtual int? LengthOfStay { get; set; }
        public virtual bool FacilityDirectoryExclusion { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Checks run in order and the first one that applies decides the result. Every branch
        /// after the zero-ID check also requires the same runtime type and the same ID.
        /// </summary>
        public virtual bool Equals(CurrentInpatientAdmission obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // When the argument has ID 0, the base Model equality decides instead of the field
            // comparisons.
            if (obj.ID.Equals(0L))
                return base.Equals(obj);

            // Nullable long Equals(0L) is true only when a value is present and equals zero. In
            // that case both discharge movements must be 0, and no other field is checked.
            if (obj.DischargeCheckOutMovement.Equals(0L))
            {
                if (this.GetType() == obj.GetType())
                    if (obj.ID.Equals(ID))
                        return obj.DischargeCheckOutMovement.Equals(DischargeCheckOutMovement);
                return false;
            }

            // If either bed is missing (including one hidden by the getter), beds are skipped.
            // Ward, specialty and physician must each be null on both sides or have equal IDs.
            // Example: ID 5 and ward 12 on both, no specialty, physician Id "A" on both, bed on
            // one side only: equal.
            if (obj.CurrentRoomBed == null || CurrentRoomBed == null)
            {
                if (this.GetType() == obj.GetType())
                    if (obj.ID.Equals(ID))
                        if ((obj.CurrentWardLocation == null && CurrentWardLocation == null) ||
                            (obj.CurrentWardLocation != null && CurrentWardLocation != null && obj.CurrentWardLocation.ID.Equals(CurrentWardLocation.ID)))
                            if ((obj.CurrentFacilityTreatingSpecialty == null && CurrentFacilityTreatingSpecialty == null) ||
                                (obj.CurrentFacilityTreatingSpecialty != null && CurrentFacilityTreatingSpecialty != null && obj.CurrentFacilityTreatingSpecialty.ID.Equals(CurrentFacilityTreatingSpecialty.ID)))
                                return ((obj.CurrentAttendingPhysician == null && CurrentAttendingPhysician == null) ||
                                        (obj.CurrentAttendingPhysician != null && CurrentAttendingPhysician != null && obj.CurrentAttendingPhysician.Id.Equals(CurrentAttendingPhysician.Id)));
                return false;
            }

            // When both beds are present, their IDs must also match before the ward, specialty and
            // physician checks.
            if (this.GetType() == obj.GetType())
                if (obj.ID.Equals(ID))
                    if (obj.CurrentRoomBed.ID.Equals(CurrentRoomBed.ID))
                        if ((obj.CurrentWardLocation == null && CurrentWardLocation == null) ||
                            (obj.CurrentWardLocation != null && CurrentWardLocation != null && obj.CurrentWardLocation.ID.Equals(CurrentWardLocation.ID)))
                            if ((obj.CurrentFacilityTreatingSpecialty == null && CurrentFacilityTreatingSpecialty == null) ||
                                (obj.CurrentFacilityTreatingSpecialty != null && CurrentFacilityTreatingSpecialty != null && obj.CurrentFacilityTreatingSpecialty.ID.Equals(CurrentFacilityTreatingSpecialty.ID)))
                                return ((obj.CurrentAttendingPhysician == null && CurrentAttendingPhysician == null) ||
                                        (obj.CurrentAttendingPhysician != null && CurrentAttendingPhysician != null && obj.CurrentAttendingPhysician.Id.Equals(CurrentAttendingPhysician.Id)));
            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            var t = obj.GetType();
            // Requires an exact runtime type match, so an instance of a derived type never equals
            // a base instance through this overload.
            if (GetType() == t)
            {
                var n = (CurrentInpatientAdmission)obj;
                return Equals(n);
            }

            return false;
       }

        /// <summary>
        /// Objects that differ only in ward, bed, specialty or physician share a hash. Each
        /// field-comparing branch of the typed Equals requires equal ID and type.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode() ^ base.GetType().GetHashCode();
        }

        #endregion Methods
    }
}
