/*
 * One step of an inpatient stay: where the patient was placed, who was responsible, and audit
 * stamps. InpatientAdmission reads these entries by ID and Datetime to derive its current and
 * on-admission values. TransferTo turns one entry into a display label.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class InpatientMovement : Brinotec.Common.Model<long>
    {
        public System.DateTime Datetime { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.FacilityMovementType TypeOfMovement { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.MasMovementTransactionType TransactionType { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.TransferFacility TransferFacility { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.WardLocation WardLocation { get; set; }

        /// <summary>
        /// Bed key; InpatientAdmission.CurrentRoomBed treats 0 or less as no bed. RoomBedName
        /// carries the matching label for display.
        /// </summary>
        public long RoomBed { get; set; }

        public string RoomBedName { get; set; }

        public Brinotec.Common.Models.FacilityTreatingSpecialty FacilityTreatingSpecialty { get; set; }

        public Brinotec.Common.Models.Person PrimaryPhysician { get; set; }

        public Brinotec.Common.Models.Person AdmittingProvider { get; set; }

        public Brinotec.Common.Models.Person AttendingPhysician { get; set; }

        public string Diagnosis { get; set; }

        public System.Nullable<System.DateTime> EnteredOn { get; set; }

        public Brinotec.Common.Models.Person EnteredBy { get; set; }

        public System.Nullable<System.DateTime> LastEditedOn { get; set; }

        public Brinotec.Common.Models.Person LastEditedBy { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.PatientMovementDisposition Disposition { get; set; }

        public System.Nullable<int> LengthOfStay { get; set; }

        public string ReferringProvider { get; set; }

        public string WardAtDischarge { get; set; }

        public string AdmissionOrCheckinMovement { get; set; }

        /// <summary>
        /// The label depends on TypeOfMovement.ID. For 6, it is the ward name with the room bed in
        /// brackets when present, such as "W2 [12]". For 19, it is the specialty name with the
        /// attending physician's name in brackets, or the physician alone when no specialty is set.
        /// Any other ID, a null type, or a missing ward, specialty and physician gives an empty
        /// string.
        /// </summary>
        public string TransferTo
        {
            get
            {
                if (this.TypeOfMovement != null)
                {
                    long id = this.TypeOfMovement.ID;
                    if (id != 6L)
                    {
                        if (id != 19L)
                        {
							return "";
                        }
						// Reached only for ID 19; if neither branch returns, execution falls
						// through to the empty string below.
						if (this.FacilityTreatingSpecialty != null)
						{
							if (this.AttendingPhysician != null && !string.IsNullOrEmpty(this.AttendingPhysician.Name))
							{
								return this.FacilityTreatingSpecialty.Name + " [" + this.AttendingPhysician.Name + "]";
							}
							return this.FacilityTreatingSpecialty.Name;
						}
						else if (this.AttendingPhysician != null && !string.IsNullOrEmpty(this.AttendingPhysician.Name))
						{
							return this.AttendingPhysician.Name;
						}
                    }
					else if (this.WardLocation != null)
					{
						if (!string.IsNullOrEmpty(this.RoomBedName))
						{
							return this.WardLocation.Name + " [" + this.RoomBedName + "]";
						}
						return this.WardLocation.Name;
					}
					return "";
                }
                return "";
            }
        }
    }
}
