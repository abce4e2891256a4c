/*
 * Describes a patient's primary tribe, the two quantum values and an enrollment number, plus a
 * list of other tribes.
 */
using System.Collections.Generic;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class TribalMembership
    {
        public TribalMembership()
        {
            // Starts OtherTribes empty so callers can add to it without a null check, though the
            // setter can still replace it.
            OtherTribes = new List<OtherTribe>();
        }

        public virtual Tribe Tribe { get; set; }
        public virtual string TribeQuantum { get; set; }
        public virtual string IndianBloodQuantum { get; set; }
        public virtual string EnrollmentNumber { get; set; }
        public virtual IList<OtherTribe> OtherTribes { get; set; }
    }
}
