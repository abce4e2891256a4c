/*
 * Represents an inpatient stay built around its list of movements. Properties ending in
 * OnAdmission read the movement whose Datetime equals the admission's Datetime exactly, so a
 * movement stamped even a second later is not found and they return null. Properties starting with
 * Current read the highest-ID movement that has the wanted value set; for ward and room bed they
 * fall back to the admission's own value. The discharge properties find the movement whose ID
 * equals DischargeCheckOutMovement. All of these are computed on every read, and their setters
 * store nothing.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class InpatientAdmission : Brinotec.Common.Model<long>
    {
        /// <summary>
        /// Backing list for InpatientMovements. It starts empty, so the derived properties work
        /// before any movements are assigned.
        /// </summary>
        private System.Collections.Generic.IList<Brinotec.Modules.Adt.Shared.Models.InpatientMovement> inpatientMovements;
        public InpatientAdmission()
        {
            this.inpatientMovements = new System.Collections.Generic.List<Brinotec.Modules.Adt.Shared.Models.InpatientMovement>();
        }

        public System.DateTime Datetime { get; set; }

        public Brinotec.Common.Models.PatientBanner Patient { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.FacilityMovementType TypeOfMovement { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.WardLocation WardLocation { get; set; }

        /// <summary>
        /// Key of a bed in WardLocation.Beds, which RoomBedName looks up by ID. CurrentRoomBed
        /// returns this value only when no movement carries a positive room bed.
        /// </summary>
        public long RoomBed { get; set; }

        public Brinotec.Common.Models.Person EnteredBy { get; set; }

        public Brinotec.Common.Models.Person LastEditedBy { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.AdmissionSource AdmissionSource { get; set; }

        public System.Nullable<bool> ScheduledAdmission { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.PatientMovementAdmissionType AdmissionType { get; set; }

        public string ShortDiagnosis { get; set; }

        public System.Nullable<System.DateTime> EnteredOn { get; set; }

        public System.Nullable<System.DateTime> LastEditedOn { get; set; }

        /// <summary>
        /// Each read copies the list, so changes made to the returned list are not kept; assign a
        /// full list through the setter. The derived properties below read this property, so each
        /// call to them builds at least one copy.
        /// </summary>
        public System.Collections.Generic.List<Brinotec.Modules.Adt.Shared.Models.InpatientMovement> InpatientMovements
        {
            get
            {
                return this.inpatientMovements.ToList();
            }
            set
            {
                this.inpatientMovements = value;
            }
        }

        public System.Nullable<int> PassDays { get; set; }

        public System.Nullable<int> AsihDays { get; set; }

        public System.Nullable<long> DischargeCheckOutMovement { get; set; }

        public System.Nullable<System.DateTime> DischargeDateTime { get; set; }

        public System.Nullable<int> LengthOfStay { get; set; }

        public bool FacilityDirectoryExclusion { get; set; }

        public string WardAtDischarge { get; set; }

        public string TransferFacility { get; set; }

        public string Diagnosis { get; set; }

        /// <summary>
        /// Diagnosis of the movement stamped at the admission Datetime, or null when no movement
        /// has that exact timestamp. Assignments are ignored.
        /// </summary>
        public string DiagnosisOnAdmission
        {
            get
            {
                if (this.InpatientMovements.Count > 0)
                {
                    InpatientMovement inpatientMovement = this.InpatientMovements.FirstOrDefault(x => x.Datetime == this.Datetime);
                    if (inpatientMovement != null)
                    {
                        return inpatientMovement.Diagnosis;
                    }
                }
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Attending physician of the highest-ID movement that names one; ID order stands for
        /// recency here, not Datetime. For example, with movement 4 naming physician A and movement
        /// 7 naming none, movement 7 is skipped and physician A is returned.
        /// </summary>
        public Brinotec.Common.Models.Person CurrentAttendingPhysician
        {
            get
            {
                InpatientMovement inpatientMovement = this.InpatientMovements.OrderByDescending(x => x.ID).FirstOrDefault(x => x.AttendingPhysician != null);
                if (inpatientMovement == null)
                {
                    return null;
                }
                return inpatientMovement.AttendingPhysician;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same selection as CurrentAttendingPhysician, applied to the treating specialty. Returns
        /// null when no movement has a specialty.
        /// </summary>
        public Brinotec.Common.Models.FacilityTreatingSpecialty CurrentFacilityTreatingSpecialty
        {
            get
            {
                InpatientMovement inpatientMovement = this.InpatientMovements.OrderByDescending(x => x.ID).FirstOrDefault(x => x.FacilityTreatingSpecialty != null);
                if (inpatientMovement == null)
                {
                    return null;
                }
                return inpatientMovement.FacilityTreatingSpecialty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Ward of the highest-ID movement that has one. Unlike the physician and specialty
        /// properties, it falls back to the admission's own WardLocation instead of returning null.
        /// </summary>
        public Brinotec.Modules.Adt.Shared.Models.WardLocation CurrentWardLocation
        {
            get
            {
                InpatientMovement inpatientMovement = this.InpatientMovements.OrderByDescending(x => x.ID).FirstOrDefault(x => x.WardLocation != null);
                if (inpatientMovement == null)
                {
                    return this.WardLocation;
                }
                return inpatientMovement.WardLocation;
            }
            set
            {
            }
        }

        /// <summary>
        /// Room bed of the highest-ID movement whose RoomBed is positive, so 0 counts as unset. For
        /// example, movements 3 (bed 12) and 5 (bed 0) give 12. With no such movement it falls back
        /// to the admission's RoomBed.
        /// </summary>
        public long CurrentRoomBed
        {
            get
            {
                InpatientMovement inpatientMovement = this.InpatientMovements.OrderByDescending(x => x.ID).FirstOrDefault(x => x.RoomBed > 0L);
                if (inpatientMovement == null)
                {
                    return this.RoomBed;
                }
                return inpatientMovement.RoomBed;
            }
            set
            {
            }
        }

        /// <summary>
        /// Attending physician on the movement whose Datetime exactly matches the admission's.
        /// Returns null without such a movement.
        /// </summary>
        public Brinotec.Common.Models.Person AttendingPhysicianOnAdmission
        {
            get
            {
                if (this.InpatientMovements.Count > 0)
                {
                    InpatientMovement inpatientMovement = this.InpatientMovements.FirstOrDefault(x => x.Datetime == this.Datetime);
                    if (inpatientMovement != null)
                    {
                        return inpatientMovement.AttendingPhysician;
                    }
                }
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Admitting provider from the same exact-timestamp match as AttendingPhysicianOnAdmission.
        /// </summary>
        public Brinotec.Common.Models.Person AdmittingProviderOnAdmission
        {
            get
            {
                if (this.InpatientMovements.Count > 0)
                {
                    InpatientMovement inpatientMovement = this.InpatientMovements.FirstOrDefault(x => x.Datetime == this.Datetime);
                    if (inpatientMovement != null)
                    {
                        return inpatientMovement.AdmittingProvider;
                    }
                }
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Treating specialty from the exact-timestamp movement. This is the value at admission,
        /// whereas CurrentFacilityTreatingSpecialty follows later movements.
        /// </summary>
        public Brinotec.Common.Models.FacilityTreatingSpecialty FacilityTreatingSpecialtyOnAdmission
        {
            get
            {
                if (this.InpatientMovements.Count > 0)
                {
                    InpatientMovement inpatientMovement = this.InpatientMovements.FirstOrDefault(x => x.Datetime == this.Datetime);
                    if (inpatientMovement != null)
                    {
                        return inpatientMovement.FacilityTreatingSpecialty;
                    }
                }
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Referring provider text from the exact-timestamp movement. Returns null when no movement
        /// matches.
        /// </summary>
        public string ReferringProvider
        {
            get
            {
                if (this.InpatientMovements.Count > 0)
                {
                    InpatientMovement inpatientMovement = this.InpatientMovements.FirstOrDefault(x => x.Datetime == this.Datetime);
                    if (inpatientMovement != null)
                    {
                        return inpatientMovement.ReferringProvider;
                    }
                }
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Looks up the admission's own RoomBed key in its WardLocation's Beds rather than in the
        /// movements, so after a transfer it can differ from CurrentRoomBed. Returns null when the
        /// ward is null or no bed has that ID.
        /// </summary>
        public string RoomBedName
        {
            get
            {
                RoomBed roomBed = (this.WardLocation != null) ? this.WardLocation.Beds.FirstOrDefault(x => x.ID == this.RoomBed) : null;
                if (roomBed == null)
                {
                    return null;
                }
                return roomBed.Name;
            }
            set
            {
            }
        }

        /// <summary>
        /// Name of the movement type on the movement whose ID equals DischargeCheckOutMovement.
        /// Returns null when no discharge movement is set, when it is not in the list, or when it
        /// has no type.
        /// </summary>
        public string DischargeType
        {
            get
            {
                if (!this.DischargeCheckOutMovement.HasValue)
                {
                    return null;
                }
                InpatientMovement inpatientMovement = this.InpatientMovements.FirstOrDefault(x => x.ID == this.DischargeCheckOutMovement);
                if (inpatientMovement == null || inpatientMovement.TypeOfMovement == null)
                {
                    return null;
                }
                return inpatientMovement.TypeOfMovement.Name;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same lookup as DischargeType, but returns the type's ID, with 0 in place of null at each
        /// missing step.
        /// </summary>
        public long DischargeTypeId
        {
            get
            {
                if (!this.DischargeCheckOutMovement.HasValue)
                {
                    return 0L;
                }
                InpatientMovement inpatientMovement = this.InpatientMovements.FirstOrDefault(x => x.ID == this.DischargeCheckOutMovement);
                if (inpatientMovement == null || inpatientMovement.TypeOfMovement == null)
                {
                    return 0L;
                }
                return inpatientMovement.TypeOfMovement.ID;
            }
            set
            {
            }
        }
    }
}
