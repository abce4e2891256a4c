/*
 * Model of one contact about a prior authorization: a required ContactDate with optional person,
 * phone, email, fax and notes.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A contact made about a prior authorization (AUTHORIZATION_CONTACTS).
    /// </summary>
    public class AuthorizationContact : Model<string>
    {
        /// <summary>
        /// Not nullable, so it holds DateTime.MinValue until set.
        /// </summary>
        public DateTime ContactDate { get; set; }

        public string ContactPerson { get; set; }

        public string ContactPhone { get; set; }

        public string ContactEmail { get; set; }

        public string ContactFax { get; set; }

        public string ContactNotes { get; set; }
    }
}
