/*
 * Model of days or visits added to a prior authorization, keyed by the string id it gets from
 * Model<string>.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// Days or visits added to a prior authorization (ADDITIONAL_DAYS_AUTHORIZED).
    /// </summary>
    public class AdditionalDaysAuthorized : Model<string>
    {
        /// <summary>
        /// DateAuthObtained is not nullable; both counts are nullable, so an entry may give days,
        /// visits, both or neither.
        /// </summary>
        public DateTime DateAuthObtained { get; set; }

        public string ReferenceNumber { get; set; }

        public string ContactPerson { get; set; }

        public string ContactPhone { get; set; }

        public string ContactEmail { get; set; }

        public string ContactFax { get; set; }

        public int? NumberOfDaysAuthorized { get; set; }

        public int? NumberOfVisitsAuthorized { get; set; }

        public string AdditionalDaysNotes { get; set; }
    }
}
