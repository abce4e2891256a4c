/*
 * Holds one movement record belonging to an admission, as built and edited by
 * PatientAdmissionEntity; besides plain fields it has one method that points
 * RelatedPhysicalMovement at the owning admission.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class PatientTransferEntity : Entity<long>
    { 
        public virtual PatientAdmissionEntity Admission { get; set; }
        public virtual DateTime TransferDateTime { get; set; }
        public virtual MasMovementTransactionType Transaction { get; set; }
        public virtual ADTPatientEntity Patient { get; set; } 
        public virtual FacilityMovementType TypeOfMovement { get; set; }
        public virtual Person PrimaryPhysician { get; set; }
        public virtual FacilityTreatingSpecialty FacilityTreatingSpecialty { get; set; }
        public virtual MasMovementType MasMovementType { get; set; }
        public virtual Person AttendingPhysician { get; set; }
        public virtual long AsihSequence { get; set; }
        /// <summary>
        /// ProviderChange and SpecialtyChange leave this null, records made with a ward transfer
        /// seed it from the service, and the Does...Match methods overwrite it with an admission or
        /// transfer Id.
        /// </summary>
        public virtual long? RelatedPhysicalMovement { get; set; }
        public virtual string Diagnosis { get; set; }
        public virtual Person EnteredBy { get; set; }
        public virtual DateTime EnteredOn { get; set; }
        public virtual Person LastEditedBy { get; set; }
        public virtual DateTime LastEditedOn { get; set; }
        public virtual Person AdmittingProvider { get; set; }
        public virtual string ReferringProvider { get; set; }
        public virtual RoomBed RoomBed { get; set; }
        public virtual Ward WardLocation { get; set; }
        public virtual DischargeStatus DischargeStatus { get; set; }
        public virtual TransferFacility TransferFacility { get; set; }

        /// <summary>
        /// Requires Admission to be set. A null field differs from any Id and so is filled in:
        /// Admission.Id 12 and field null gives field 12 and result false, and a repeat call
        /// returns true.
        /// </summary>
        public virtual bool DoesRelatedPhysicalMovementMatchAdmissionId()
        {
            if (RelatedPhysicalMovement != Admission.Id)
            {
                RelatedPhysicalMovement = Admission.Id;
                return false;
            }

            return true;
        }
    }
}
