/*
 * Holds a patient's death details and compares them by value: two instances are equal when date,
 * state, certificate number and underlying cause all match.
 */
using System;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PatientDeath : IEquatable<PatientDeath>
    {
        public virtual DateTime? DateOfDeath { get; set; }
        public virtual State StateOfDeath { get; set; }
        public virtual String DeathCertificateNo { get; set; }
        public virtual IcdDiagnosis UnderlyingCauseOfDeath { get; set; }
        
        public bool Equals(PatientDeath other)
        {
            // object.Equals treats two null values as equal, so two records with no date of death
            // can still match.
            return !ReferenceEquals(other, null) &&
                   object.Equals(other.DateOfDeath, DateOfDeath) &&
                   object.Equals(other.StateOfDeath, StateOfDeath) &&
                   object.Equals(other.DeathCertificateNo, DeathCertificateNo) &&
                   object.Equals(other.UnderlyingCauseOfDeath, UnderlyingCauseOfDeath);
        }

        public override bool Equals(object obj)
        {
            // Requires the exact runtime type PatientDeath, so an instance of any derived type
            // compares unequal through this overload.
            return obj != null && obj.GetType() == typeof (PatientDeath) && Equals((PatientDeath) obj);
        }
    }
}
