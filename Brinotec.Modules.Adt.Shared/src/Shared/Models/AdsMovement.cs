/*
 * Movement record keyed by a long ID. It ties a patient to a transaction type, a movement type and
 * a time, and to the specialty, ward and room-bed before and after the move. It links to the
 * admission check-in movement by number and, when present, to discharge check-out, transfer
 * check-out and related physical movements through nullable longs. Every member is virtual.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using System;
    using Brinotec.Common;
    using Brinotec.Common.Models;
    public class AdsMovement : Model<long>
    {
        #region Properties

        public virtual long IEN { get; set; }
        public virtual long AdmissionCheckInMovement { get; set; }
        public virtual MasMovementTransactionType Transaction { get; set; }
        public virtual MasMovementType MasMovementType { get; set; }
        public virtual FacilityTreatingSpecialty FacilityTreatingSpecialtyOnAdmission { get; set; }
        public virtual FacilityTreatingSpecialty CurrentFacilityTreatingSpecialty { get; set; }
        public virtual FacilityTreatingSpecialty PreviousFacilityTreatingSpecialty { get; set; }
        public virtual FacilityTreatingSpecialty FacilityTreatingSpecialty { get; set; }
        public virtual Ward CurrentWardLocation { get; set; }
        public virtual Ward PreviousWardLocation { get; set; }
        public virtual RoomBed CurrentRoomBed { get; set; }
        /// <summary>
        /// This value is non-nullable, so it reads as DateTime.MinValue when unset, whereas
        /// DischargeDateTime can be null.
        /// </summary>
        public virtual DateTime Datetime { get; set; }
        public virtual PatientBanner Patient { get; set; }
        public virtual FacilityMovementType TypeOfMovement { get; set; }
        public virtual Ward WardLocation { get; set; }
        public virtual RoomBed RoomBed { get; set; }
        public virtual AdmissionSource AdmissionSource { get; set; }
        public virtual PatientMovementAdmissionType AdmissionType { get; set; }
        /// <summary>
        /// This and the other nullable movement links can be null, while AdmissionCheckInMovement
        /// is a plain long that reads 0 when unset.
        /// </summary>
        public virtual long? DischargeCheckOutMovement { get; set; }
        public virtual DateTime? DischargeDateTime { get; set; }
        public virtual long? RelatedPhysicalMovement { get; set; }
        public virtual long? TransferCheckOutMovement { get; set; }

        #endregion Properties


    }
}
