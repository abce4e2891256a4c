/*
 * Record of one discharge movement: when it happened, its type, where the patient went, the ward
 * and bed left, audit stamps and length of stay.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using System;

namespace Brinotec.Modules.Adt.Shared.Models
{
    public class InpatientDischarge : Brinotec.Common.Model<long>
    {
        public System.DateTime Datetime { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.FacilityMovementType TypeOfMovement { get; set; }

        public Brinotec.Modules.Adt.Shared.Models.TransferFacility TransferFacility { get; set; }

        public Brinotec.Common.Models.Ward WardLocation { get; set; }

        /// <summary>
        /// Holds the bed as an object, whereas InpatientAdmission and InpatientMovement keep only a
        /// long key.
        /// </summary>
        public Brinotec.Modules.Adt.Shared.Models.RoomBed RoomBed { get; set; }

        public System.Nullable<System.DateTime> EnteredOn { get; set; }

        public Brinotec.Common.Models.Person EnteredBy { get; set; }

        public System.Nullable<System.DateTime> LastEditedOn { get; set; }

        public Brinotec.Common.Models.Person LastEditedBy { get; set; }

        public System.Nullable<int> LengthOfStay { get; set; }

        /// <summary>
        /// Kept as a string here, while PatientMovement holds the same link as a long.
        /// </summary>
        public string AdmissionOrCheckinMovement { get; set; }
    }
}
