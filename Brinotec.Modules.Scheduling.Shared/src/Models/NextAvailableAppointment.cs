/*
 * Plain record of a clinic name, a date, and a day count kept as text.
 */
using System;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models {
    public class NextAvailableAppointment {
        public string ClinicName { get; set; }
        public DateTime Date { get; set; }
        public string NumberOfDays { get; set; }
    }
}
