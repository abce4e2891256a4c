using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// A community the patient lives in; two are equal when their IDs are.
    /// </summary>
    public class Community : Model<long>
    {
        public string Name { get; set; }

        public string StcocommCode { get; set; }

        public DateTime? InactiveDate { get; set; }

        public State State { get; set; }

        public string DisplayName { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as Community;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
