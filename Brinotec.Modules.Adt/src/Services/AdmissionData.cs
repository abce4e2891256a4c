/*
 * Holds a ward and admission time together with a subscription window that starts when the
 * instance is created. Equality and hashing use only ward and admission time, so instances created
 * at different moments still compare equal.
 */
using System;

namespace Brinotec.Modules.Adt.Services
{    
    public class AdmissionData : IEquatable<AdmissionData>
    {
        /// <summary>
        /// This is set once, in local time, when the object is built; IsValid counts the window
        /// from here, not from AdmissionDateTime.
        /// </summary>
        private readonly DateTime creationDate = DateTime.Now;

        public AdmissionData()
        {
            // Example: created at 10:00, IsValid is true until just before 10:30 and false from
            // 10:30 on, because the comparison is strict.
            SubscriptionSpan = TimeSpan.FromMinutes(30);
        }

        public TimeSpan SubscriptionSpan { get; set; }

        public string Ward { get; set; }

        public DateTime AdmissionDateTime { get; set; }
        
        public bool IsValid()
        {
            return creationDate.Add(SubscriptionSpan) > DateTime.Now;
        }

        public bool Equals(AdmissionData other)
        {
            if (ReferenceEquals(other, null))
                return false;
            
            if (ReferenceEquals(this, other))
                return true;

            // Creation time and SubscriptionSpan are ignored, which matches GetHashCode.
            return Equals(other.Ward, Ward) &&
                   other.AdmissionDateTime.Equals(AdmissionDateTime);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // An exact type match is required, so an instance of a derived type never equals an
            // AdmissionData here.
            if (obj.GetType() != typeof (AdmissionData))
                return false;

            return Equals((AdmissionData) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Ward != null ? Ward.GetHashCode() : 0) * 397) ^ AdmissionDateTime.GetHashCode();
            }
        }

        public static bool operator ==(AdmissionData left, AdmissionData right)
        {
            // The static object.Equals returns true when both sides are null and false when only
            // one is, before it calls the override.
            return Equals(left, right);
        }

        public static bool operator !=(AdmissionData left, AdmissionData right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Ward and date are joined with no separator.
            return string.Format("{0}{1}", Ward, AdmissionDateTime);
        }
    }
}
