using System.Collections.Generic;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Model
{
    /// <summary>
    /// One bed of the bed grid, with the admission that occupies it (null when the bed is free).
    /// </summary>
    public class BedWrapper
    {
        public BedWrapper()
        {
            OutOfServiceDates = new List<OutOfServiceDate>();
        }

        public long RoomBedId { get; set; }

        public long WardLocationId { get; set; }

        public string Name { get; set; }

        public string DescriptionOfUse { get; set; }

        /// <summary>
        /// Pack URI of the bed icon (Constants.IconNames).
        /// </summary>
        public string Image { get; set; }

        public bool CurrentlyOutOfService { get; set; }

        public List<OutOfServiceDate> OutOfServiceDates { get; set; }

        public CurrentInpatientAdmission AdmissionData { get; set; }
    }
}
