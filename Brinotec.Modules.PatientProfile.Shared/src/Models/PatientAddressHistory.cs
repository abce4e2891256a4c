using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A previous mailing address of a patient.
    /// </summary>
    public class PatientAddressHistory : Model<string>
    {
        public Patient Patient { get; set; }

        public DateTime DateChanged { get; set; }

        public string StreetLine1 { get; set; }

        public string StreetLine2 { get; set; }

        public string StreetLine3 { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string ZipCode { get; set; }

        public string ResidencePhone { get; set; }

        /// <summary>
        /// The address on one line: the street lines, city, state abbreviation and ZIP code that are given.
        /// </summary>
        public string Address
        {
            get
            {
                var parts = new[] { StreetLine1, StreetLine2, StreetLine3, City, State == null ? null : State.Code, ZipCode };
                return string.Join(", ", Array.FindAll(parts, x => !string.IsNullOrWhiteSpace(x)));
            }
        }
    }
}
